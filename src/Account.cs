namespace AlmeRel.Data
{
	/// <summary>
	/// One line of the accounts file; Id stays null for an account that was not found.
	/// </summary>
	public class Account
	{
		public string Id { get; set; }

		public string FullName { get; set; }

		public string Group { get; set; }

		public string Pin { get; set; }

		public byte[] Fingerprint { get; set; }
	}
}
