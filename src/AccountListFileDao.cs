using System;
using System.Collections.Generic;
using System.IO;

namespace AlmeRel.Data
{
	/// <summary>
	/// Reads the accounts file, one account a line: id;fullName;group;pin;fingerprint, the
	/// fingerprint in base64 and empty when none is enrolled.
	/// </summary>
	public class AccountListFileDao
	{
		private readonly string fileName;

		public AccountListFileDao(string fileName)
		{
			this.fileName = fileName;
		}

		public List<Account> readAll()
		{
			List<Account> accounts = new List<Account>();
			foreach (string line in File.ReadAllLines(fileName))
			{
				if (line.Length == 0)
					continue;
				string[] fields = line.Split(';');
				accounts.Add(new Account
				{
					Id = fields[0],
					FullName = fields[1],
					Group = fields[2],
					Pin = fields[3],
					Fingerprint = fields[4].Length == 0 ? null : Convert.FromBase64String(fields[4])
				});
			}
			return accounts;
		}
	}
}
