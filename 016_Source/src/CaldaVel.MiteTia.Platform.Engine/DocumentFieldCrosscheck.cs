using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using CaldaVel.MiteTia.SDK.TransactionDocument;

namespace CaldaVel.MiteTia.Platform.Engine
{
  /// <summary>
  /// Helpers shared by the field crosscheck authenticators (<see cref="DocumentFieldNameCrosscheck"/>,
  /// <see cref="DocumentFieldDateCrosscheck"/>, <see cref="FieldCrossCheck"/>): finding the same field read from
  /// several sources, weighing how far each source is trusted, and the transliterations and OCR confusions that
  /// make two readings of a name differ without the document being altered.
  /// </summary>
  internal static class DocumentFieldCrosscheck
  {
    /// <summary>
    /// Transliteration tables of ICAO 9303: each maps national characters to their Latin spellings. Table 1 is
    /// the recommended one, table 2 the alternative spellings found on older documents.
    /// </summary>
    private static readonly Dictionary<char, string>[] TransliterateTables =
    {
      new Dictionary<char, string>
      {
        { 'Ä', "AE" }, { 'Ö', "OE" }, { 'Ü', "UE" }, { 'ß', "SS" }, { 'Å', "AA" }, { 'Æ', "AE" }, { 'Ø', "OE" },
        { 'Þ', "TH" }, { 'Ĳ', "IJ" }, { 'Œ', "OE" }, { 'Ð', "D" }, { 'Ñ', "N" }, { 'Ç', "C" }, { 'É', "E" },
        { 'È', "E" }, { 'Ê', "E" }, { 'Ë', "E" }, { 'Á', "A" }, { 'À', "A" }, { 'Â', "A" }, { 'Ã', "A" },
        { 'Í', "I" }, { 'Ì', "I" }, { 'Î', "I" }, { 'Ï', "I" }, { 'Ó', "O" }, { 'Ò', "O" }, { 'Ô', "O" },
        { 'Õ', "O" }, { 'Ú', "U" }, { 'Ù', "U" }, { 'Û', "U" }, { 'Ý', "Y" }, { 'Ł', "L" }, { 'Š', "S" },
        { 'Ž', "Z" }, { 'Č', "C" }, { 'Ř', "R" }, { 'Ś', "S" }, { 'Ź', "Z" }, { 'Ż', "Z" }, { 'Ń', "N" },
        { 'Ć', "C" }, { 'Ę', "E" }, { 'Ą', "A" }, { 'Ğ', "G" }, { 'İ', "I" }, { 'Ş', "S" }
      },
      new Dictionary<char, string>
      {
        { 'Ä', "A" }, { 'Ö', "O" }, { 'Ü', "U" }, { 'ß', "S" }, { 'Å', "A" }, { 'Æ', "A" }, { 'Ø', "O" },
        { 'Þ', "T" }, { 'Œ', "O" }, { 'Ñ', "NXX" }
      }
    };

    /// <summary>
    /// Characters that OCR mistakes for one another, mapped to one representative each.
    /// </summary>
    private static readonly Dictionary<char, char> Confusions = new Dictionary<char, char>
    {
      { '0', 'O' }, { 'Q', 'O' }, { 'D', 'O' }, { '1', 'I' }, { 'L', 'I' }, { '|', 'I' }, { '5', 'S' },
      { '8', 'B' }, { '2', 'Z' }, { '6', 'G' }, { '7', 'T' }
    };

    /// <summary>
    /// The document's fields named <paramref name="fieldName"/> after their source prefix ("MRZ Surname",
    /// "2D Surname", ...), except the fields named in <paramref name="excludes"/>.
    /// </summary>
    public static IEnumerable<DocumentField> FindFields(IDocument document, string fieldName, IEnumerable<string> excludes)
    {
      // Exclusion matches the full name, prefix included, ignoring case. A null excludes list
      // excludes nothing.
      HashSet<string> excluded = new HashSet<string>(excludes ?? Enumerable.Empty<string>(), StringComparer.OrdinalIgnoreCase);
      // A null field list gives an empty result, and fields without a library field are skipped.
      // ToList takes a snapshot so later changes to the document do not alter the result.
      return (document.GetFields() ?? new DocumentField[0])
        .Where(f => f != null && f.LibraryField != null
                    && string.Equals(TrimPrefix(f.LibraryField.Name), fieldName, StringComparison.OrdinalIgnoreCase)
                    && !excluded.Contains(f.LibraryField.Name))
        .ToList();
    }

    /// <summary>
    /// The field name without its source prefix ("MRZ Birth Date" gives "Birth Date").
    /// </summary>
    public static string TrimPrefix(string fieldName)
    {
      if (fieldName == null)
      {
        return null;
      }
      string prefix = PrefixComparer.GetPrefix(fieldName);
      // An empty prefix means the name has none and is only trimmed. Trim also drops the space
      // left between prefix and name.
      return prefix.Length == 0 ? fieldName.Trim() : fieldName.Substring(prefix.Length).Trim();
    }

    /// <summary>
    /// Whether the field was read by OCR of the visual inspection zone.
    /// </summary>
    public static bool IsOcr(DocumentField field)
    {
      return field.DataSource == DocumentDataSource.VisualInspectionZone;
    }

    /// <summary>
    /// How far a disagreement with this field counts, from 0 (not at all) to 1 (fully): machine-read sources
    /// (chip, barcodes, magnetic stripe) are trusted most, the MRZ a little less, OCR of printed text least.
    /// </summary>
    public static float GetFieldRisk(DocumentField field)
    {
      if (field == null)
      {
        return 0.0f;
      }
      // A null field counts 0, so missing data never adds risk. Sources not listed fall to 0.75,
      // between the MRZ and OCR.
      switch (field.DataSource)
      {
        case DocumentDataSource.ContactlessChip:
        case DocumentDataSource.Barcode2D:
        case DocumentDataSource.Barcode1D:
        case DocumentDataSource.MagneticStripe:
          return 1.0f;
        case DocumentDataSource.MachineReadableZone:
          return 0.9f;
        case DocumentDataSource.VisualInspectionZone:
          return 0.5f;
        default:
          return 0.75f;
      }
    }

    /// <summary>
    /// Number of transliteration tables.
    /// </summary>
    public static int TransliterateTableLen()
    {
      return TransliterateTables.Length;
    }

    /// <summary>
    /// Whether the text holds characters of the transliteration table <paramref name="table"/> (1-based).
    /// </summary>
    public static bool IsInTransliterateTable(string text, int table)
    {
      // Here table is 1-based, while Transliterate's iteration is 0-based: table 1 is
      // TransliterateTables[0]. Any number outside 1 to the table count gives false.
      if (string.IsNullOrEmpty(text) || table < 1 || table > TransliterateTables.Length)
      {
        return false;
      }
      Dictionary<char, string> map = TransliterateTables[table - 1];
      // The text is upper-cased first, so lower-case forms such as 'ä' match the upper-case keys.
      return text.ToUpperInvariant().Any(map.ContainsKey);
    }

    /// <summary>
    /// The text in upper case with the characters of transliteration table <paramref name="iteration"/>
    /// (0-based) replaced by their Latin spellings; unchanged for an iteration past the last table.
    /// </summary>
    public static string Transliterate(string text, int iteration)
    {
      // Null text or an iteration out of range comes back unchanged and not upper-cased. In range,
      // the whole text is upper-cased even when nothing maps. Example: "Müller" gives "MUELLER"
      // with iteration 0 and "MULLER" with iteration 1.
      if (text == null || iteration < 0 || iteration >= TransliterateTables.Length)
      {
        return text;
      }
      Dictionary<char, string> map = TransliterateTables[iteration];
      StringBuilder result = new StringBuilder(text.Length);
      foreach (char c in text.ToUpperInvariant())
      {
        string latin;
        result.Append(map.TryGetValue(c, out latin) ? latin : c.ToString());
      }
      return result.ToString();
    }

    /// <summary>
    /// The text with characters that OCR confuses replaced by one representative each, so that two readings
    /// that differ only by such confusions compare equal.
    /// </summary>
    public static string Confuse(string text)
    {
      if (text == null)
      {
        return null;
      }
      StringBuilder result = new StringBuilder(text.Length);
      // Example: "J0HN" and "5MITH" give "JOHN" and "SMITH". 'D' and 'Q' also fold to 'O', so
      // "DAN" gives "OAN". Both readings must go through this before comparing.
      foreach (char c in text.ToUpperInvariant())
      {
        char representative;
        result.Append(Confusions.TryGetValue(c, out representative) ? representative : c);
      }
      return result.ToString();
    }
  }
}
