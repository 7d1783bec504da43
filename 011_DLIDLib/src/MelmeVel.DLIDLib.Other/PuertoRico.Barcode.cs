using System;
using System.Collections.Generic;
using System.Globalization;
using App.DriverLicensing;
using MelmeVel.DLIDLib.AAMVA;
using MelmeVel.DLIDLib.UnitNormalization;

namespace MelmeVel.DLIDLib.Other
{
    public sealed partial class PuertoRico
    {
        /// <summary>
        /// Parses the 220-character barcode of a Puerto Rico licence: fields divided by '|' or '^' in the order
        /// licence number, SSID, family name, given names, birth date (yyyyMMdd), expiration date (yyyyMMdd), sex,
        /// height (FII), weight (pounds), eye colour, residency code, then restrictions and endorsements last.
        /// </summary>
        internal PuertoRico(string data)
        {
            // Only the total length is fixed. The fields themselves vary in width and are found by
            // their separators.
            if (data == null || data.Length != 220)
            {
                throw new InvalidFormatException("A Puerto Rico licence barcode has 220 characters.");
            }
            fields = new List<string>();
            // Split keeps empty entries, so adjacent separators still yield a field and later
            // fields keep their positions.
            foreach (string field in data.Split('|', '^'))
            {
                fields.Add(field.Trim());
            }
            // Thirteen fields cover the eleven read from the front plus the two taken from the
            // end, so no TakeField call below runs out.
            if (fields.Count < 13)
            {
                throw new InvalidFormatException("The Puerto Rico licence barcode has too few fields.");
            }
            try
            {
                idNumber = TakeField();
                ssid = TakeField();
                string familyName = TakeField();
                string givenNames = TakeField();
                name = Name.CreateFromSource(familyName + "$" + givenNames, Issuer, SourceFormat.PDF417);
                birthdate = DateTime.ParseExact(TakeField(), "yyyyMMdd", CultureInfo.InvariantCulture);
                expirationDate = DateTime.ParseExact(TakeField(), "yyyyMMdd", CultureInfo.InvariantCulture);
                gender = AgeCalculator.ToGender(TakeField());
                height = new Height(TakeField());
                weight = new Weight(TakeField(), Mode.lb);
                eyeColor = AgeCalculator.ToEyeColor(TakeField());
                residencyCode = TakeField();
                // TakeField(-1) takes the last field. Endorsements are the last field and
                // restrictions are the one before it. Any fields between the residency code and
                // these two stay unread.
                endorsements = new JurisdictionCodes(TakeField(-1));
                restrictions = new JurisdictionCodes(TakeField(-1));
            }
            catch (FormatException ex)
            {
                throw new InvalidFormatException("The Puerto Rico licence barcode is not valid: " + ex.Message);
            }
            catch (ArgumentException ex)
            {
                throw new InvalidFormatException("The Puerto Rico licence barcode is not valid: " + ex.Message);
            }
        }
    }
}
