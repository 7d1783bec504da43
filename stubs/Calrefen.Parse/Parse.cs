// Stand-in for the Calrefen MRZ parser (Calrefen.Parse.dll), which no registry serves: tells the kind of
// document from the MRZ (ICAO 9303 document codes; EU driving licences by their "D" line-1 code).
using System;

namespace Calrefen.Parse
{
	public enum DocumentType { Unknown, Passport, IdCard, Visa, EUDL }

	public class MrzDescriptor
	{
		public DocumentType DocType { get; private set; }

		public void ParseMrz(string mrz)
		{
			string line = (mrz ?? string.Empty).Trim().Split('\n')[0].Trim();
			if (line.Length == 0)
				DocType = DocumentType.Unknown;
			else if (line[0] == 'P')
				DocType = DocumentType.Passport;
			else if (line[0] == 'V')
				DocType = DocumentType.Visa;
			else if (line[0] == 'D')
				DocType = DocumentType.EUDL;
			else if (line[0] == 'I' || line[0] == 'A' || line[0] == 'C')
				DocType = DocumentType.IdCard;
			else
				DocType = DocumentType.Unknown;
		}
	}
}
