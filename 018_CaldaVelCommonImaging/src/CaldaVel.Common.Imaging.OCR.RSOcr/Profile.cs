using System;
using System.Drawing;
using System.Collections;
using System.Collections.Specialized;
using CaldaVel.Common;

namespace CaldaVel.Common.Imaging.OCR.RSOcr {
  /// <summary>
  /// Генератор параметров OCR-а
  /// </summary>
  public class Profile : ICloneable {
    /// <summary>
    /// Region is never read from settings; it is only set through the property.
    /// </summary>
    private Rectangle m_Region = Rectangle.Empty;
    private string m_FontName = string.Empty;
    private ListDictionary m_Charsets = new ListDictionary();
    private ListDictionary m_ConfidenceLevels = new ListDictionary();
    private string m_FieldFormat = string.Empty;
    private string m_Confidences = string.Empty;
    /// <summary>
    /// Задает способ интерпретации ширины OCR-области
    /// </summary>
    public enum ExpectedClipWidthEnum {
      /// <summary>
      /// Ширина OCR-области берется из сфоримрованной OCR-области
      /// </summary>
      ByImage,
      /// <summary>
      /// Ширина выдерживается из формата
      /// </summary>
      ByFormat
    } // ExpectedClipWidthEnum

    private ExpectedClipWidthEnum m_ExpectedClipWidth = ExpectedClipWidthEnum.ByFormat;

    /// <summary>
    /// Конструктор
    /// </summary>
    /// <param name="settings">Коллекция настроек для инициализации класса</param>
    public Profile(ISettingCollection settings) {
      if (settings != null) {
        this.m_FontName = settings.Get("FontName", this.m_FontName);
        foreach (ISetting item in settings.Get<ISettingCollection>("charsets")) {
          ISettingCollection c = (ISettingCollection)item.Value;
          // ListDictionary.Add throws on a duplicate or null key, so each charset name must be
          // unique in the settings.
          m_Charsets.Add(c.Get<string>("name"), c.Get<string>("alphabet"));
        } // foreach
        foreach (ISetting item in settings.Get<ISettingCollection>("confidenceLevels")) {
          ISettingCollection c = (ISettingCollection)item.Value;
          // Same rule as for charsets: a repeated confidence level name throws.
          m_ConfidenceLevels.Add(c.Get<string>("name"), c.Get<int>("level"));
        } // foreach
        m_FieldFormat = settings.Get<string>("fieldFormat", m_FieldFormat);
        m_Confidences = settings.Get<string>("ocrConfidence", m_Confidences);
        m_ExpectedClipWidth = settings.Get<ExpectedClipWidthEnum>("expectedClipWidth", m_ExpectedClipWidth);
      } else {
        // Without settings, charsets are keyed by the format letters a, A, n, N and *.
        // FieldFormat, Confidences and Region stay empty, and ExpectedClipWidth stays ByFormat.
        this.m_FontName = "OCRB";
        m_Charsets.Add("*", "ABCDEFGHIJKLMNOPQRSTUVWXYZ<0123456789");
        m_Charsets.Add("a", "ABCDEFGHIJKLMNOPQRSTUVWXYZ");
        m_Charsets.Add("A", "ABCDEFGHIJKLMNOPQRSTUVWXYZ<");
        m_Charsets.Add("n", "0123456789");
        m_Charsets.Add("N", "0123456789<");
        m_ConfidenceLevels.Add("-", 950);
        m_ConfidenceLevels.Add("^", 995);
      } // if-else
    } // Profile

    /// <summary>
    /// Used only by Clone, which fills every field itself.
    /// </summary>
    private Profile() { }

    /// <summary>
    /// Клонирует объект
    /// </summary>
    /// <returns>Клонированный объект</returns>
    public Object Clone() {
      // The dictionaries get new instances filled entry by entry, so adding or removing entries on
      // the clone leaves the original untouched. Rectangle is a struct and the strings are
      // immutable, so plain assignment suffices for the other fields.
      Profile p = new Profile();
      p.m_Region = m_Region;
      p.m_FontName = m_FontName;
      p.m_Charsets = new ListDictionary();
      p.m_ConfidenceLevels = new ListDictionary();

      p.m_FieldFormat = m_FieldFormat;
      p.m_Confidences = m_Confidences;
      p.m_ExpectedClipWidth = m_ExpectedClipWidth;

      foreach (DictionaryEntry item in m_Charsets)
        p.m_Charsets.Add(item.Key, item.Value);
      foreach (DictionaryEntry item in m_ConfidenceLevels)
        p.m_ConfidenceLevels.Add(item.Key, item.Value);

      return p;
    } // Clone

    /// <summary>
    /// Положение OCR-области на изображении
    /// </summary>
    /// <remarks>Если Region.IsEmpty == true, то OCR-область строится
    /// по выравниванию объекта.</remarks>
    public Rectangle Region {
      get {
        return m_Region;
      }
      set {
        m_Region = value;
      }
    } // Region

    /// <summary>
    /// Выбор шрифта
    /// </summary>
    public string FontName {
      get {
        return m_FontName;
      }
      set {
        m_FontName = value;
      }
    } // FontName

    /// <summary>
    /// Допустимые алфавиты для каждой позиции
    /// </summary>
    public ListDictionary Charsets {
      get {
        // The live dictionary is returned, and the setter stores the given instance without
        // copying, so outside changes affect this profile.
        return m_Charsets;
      }
      set {
        m_Charsets = value;
      }
    } // Charsets

    /// <summary>
    /// Формат области
    /// </summary>
    /// <remarks>Формат задается строкой, из элементов:
    ///  a - допустим только символ из "a"
    ///  A - допустим только символ из "A"
    ///  n - допустим только символ из "n"
    ///  N - допустим только символ из "N"
    ///  * - допустим любой символ
    /// </remarks>
    public string FieldFormat {
      get {
        return m_FieldFormat;
      }
      set {
        m_FieldFormat = value;
      }
    } // FieldFormat

    /// <summary>
    /// Уровни достоверности для отдельных позиций формата.
    /// </summary>
    public ListDictionary ConfidenceLevels {
      get {
        return m_ConfidenceLevels;
      }
      set {
        m_ConfidenceLevels = value;
      }
    } // ConfidenceLevels

    /// <summary>
    /// Уровни достоверности распознавания символов
    /// </summary>
    public string Confidences {
      get {
        return m_Confidences;
      }
      set {
        m_Confidences = value;
      }
    } // Confidences

    /// <summary>
    /// Задает способ интерпретации ширины OCR-области
    /// </summary>
    public ExpectedClipWidthEnum ExpectedClipWidth {
      get {
        return m_ExpectedClipWidth;
      }
      set {
        m_ExpectedClipWidth = value;
      }
    } // ExpectedClipWidth
  } // Profile
} // CaldaVel.Common.Imaging.OCR.RSOcr
