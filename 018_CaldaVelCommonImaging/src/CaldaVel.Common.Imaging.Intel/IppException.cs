using System;
using System.Runtime.InteropServices;

namespace CaldaVel.Common.Imaging.Intel {
  /// <summary>
  /// Базовый класс исключительной ситуации, для Intel IPP функций
  /// </summary>
  public class IppException : CaldaVel.Common.CaldaVelException {
    /// <summary>
    /// Поле хранения ошибки
    /// </summary>
    private IppStatus m_Error;

    /// <summary>
    /// Конструктор исключительной ситуации
    /// </summary>
    /// <param name="IppError">Код возникшей ошибки</param>
    public IppException(IppStatus IppError)
      : base(createIppErrorMsg(IppError)) {
      // The message text is built from the code once, here, so assigning Error later leaves
      // Message describing the original status.
      m_Error = IppError;
    }

    /// <summary>
    /// Код возникшей ошибки
    /// </summary>
    public IppStatus Error {
      get { return m_Error; }
      set { m_Error = value; }
    }

    /// <summary>
    /// Создает сообщение об ошибке
    /// </summary>
    /// <param name="IppError">Код ошибки</param>
    /// <returns>Сообщение об ошибке</returns>
    private static string createIppErrorMsg(IppStatus IppError) {
      // The native status text is read as an ANSI C string, and the numeric code is appended so
      // the exact status stays visible in the message.
      IntPtr ptr = Ipp.ippGetStatusString(IppError);
      return string.Format("{0} (status={1})", Marshal.PtrToStringAnsi(ptr), (int)IppError);
    } // createIppErrorMsg
  } // IppException
} // CaldaVel.Common.Imaging.Intel
