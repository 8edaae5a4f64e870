namespace AlmeRel.Data
{
	public class AccountCRUDService
	{
		public AccountListFileDao AccountListFileDao { get; set; }

		/// <summary>
		/// The account with this id, or null when the file holds none.
		/// </summary>
		public Account get(string id)
		{
			return AccountListFileDao.readAll().Find(account => account.Id == id);
		}
	}
}
