using System;
using System.Collections.Generic;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Security.Cryptography.Xml;
using System.ServiceModel;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using CaldaVel.EnterpriseServices;

namespace CaldaVel.Common
{
  /// <summary>
  /// The product's software license: its status, type, edition and feature options, and its activation and
  /// deactivation through the license service (over the Internet) or a license server (on the local network).
  /// </summary>
  /// <remarks>
  /// <para>
  /// A license key has five groups of five letters or digits (<c>XXXXX-XXXXX-XXXXX-XXXXX-XXXXX</c>). Its first
  /// character names the license class (<c>V</c>: volume, anything else: document) and its last character is a
  /// check character over the others. A key of the right form is not a license: a license is granted only by the
  /// license service, as an XML document signed by it (an XML digital signature whose <c>Object</c> with the id
  /// <c>LicenseInfoId</c> holds the license information). The activated license is kept as
  /// <c>license.dlsc</c> in the license directory given to <see cref="Initialize"/>; a license whose signature,
  /// machine or key does not match is not loaded. Without an activated license the status is not
  /// <see cref="LicenseStatus.Active"/>, the class is <see cref="LicenseClass.None"/> and no feature option is
  /// enabled.
  /// </para>
  /// <para>
  /// Settings (appSettings, or environment variables of the same names): <c>LicenseServiceAddress</c> (the license service, default
  /// <c>http://localhost:8700/LicenseService/</c>), <c>LicenseServerPort</c> and <c>LicenseServerSecurePort</c>
  /// (port of a license server given by name, default 8700 and 8701), <c>LicenseDirectory</c> (the license
  /// directory used before <see cref="Initialize"/> is called).
  /// </para>
  /// </remarks>
  public static class SoftwareLicense
  {
    #region Constants

    /// <summary>
    /// The name of the activated license file in the license directory.
    /// </summary>
    public const string LicenseFileName = "license.dlsc";

    /// <summary>
    /// A character's index in this alphabet is its value for the check character, and the
    /// alphabet's length (36) is the modulus.
    /// </summary>
    private const string KeyCharacters = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ";
    /// <summary>
    /// The license root must be a Signature element in this namespace.
    /// </summary>
    private const string XmlDsigNamespace = "http://www.w3.org/2000/09/xmldsig#";
    /// <summary>
    /// The license information Object must carry this id, and the signature must reference "#" plus
    /// this id.
    /// </summary>
    private const string LicenseInfoId = "LicenseInfoId";
    /// <summary>
    /// Used only when neither appSettings nor the environment names the service.
    /// </summary>
    private const string DefaultLicenseServiceAddress = "http://localhost:8700/LicenseService/";
    /// <summary>
    /// Ports are added only for a license server given without a scheme.
    /// </summary>
    private const int DefaultLicenseServerPort = 8700;
    private const int DefaultLicenseServerSecurePort = 8701;

    // Public key of the license service; licenses are signed with its private key, which only the service holds.
    private const string LicenseServiceModulus =
      "sQzmK5Tp5h+ZeqRbJMua9FpuEo8EQ4cKzRxXfPJ+Fnrk86tLOwhpL64wQRGojWWW6bAg5JEEczbtbKcZGGe3nXi+8Js3lQ7FjMu/VfDq" +
      "UBemknJIxP1yXbSwFHqxu5vy6CS7hogYQTnGK9nyIBmWD8qZTtQwEXhM0vb8XK1vZXgzjoqVN/Yu+h9maV7pum0QxMKdCXRHyGbjBxMQ" +
      "E8LmjPemSfZb8mN9Coh/ypDbaX2rGkgXrtrDg8jjvDf/2dcYdkNQaAsUl0vTrgaUrRR4KFbfImX+c8AOFiGaVTdIzGSY166YIurIa0m1" +
      "6y9IQT4zgc7uk79rwSsxaOsL/4FsRw==";
    /// <summary>
    /// Together with the modulus, this forms the only key ReadLicense accepts.
    /// </summary>
    private const string LicenseServiceExponent = "AQAB";

    /// <summary>
    /// Five groups of five upper-case letters or digits joined by hyphens. Input is trimmed and
    /// upper-cased before it is matched.
    /// </summary>
    private static readonly Regex KeyPattern = new Regex(@"^[0-9A-Z]{5}(-[0-9A-Z]{5}){4}$", RegexOptions.CultureInvariant);

    #endregion

    #region Data Members

    /// <summary>
    /// Guards s_State and the settings below. It is held while the license file is read or written,
    /// so a reload and an install never interleave.
    /// </summary>
    private static readonly object s_Lock = new object();
    /// <summary>
    /// Null until first read or Initialize. After that it is never null: it is Empty when there is
    /// no license.
    /// </summary>
    private static LicenseState s_State;
    private static string s_LicenseDirectory;
    /// <summary>
    /// Named in activation requests until Initialize sets another product.
    /// </summary>
    private static LicenseProduct s_Product = LicenseProduct.MiteTia;
    /// <summary>
    /// Affects only license servers given by name without a scheme.
    /// </summary>
    private static bool s_ConnectToSecurePort;

    #endregion

    #region Events

    /// <summary>
    /// Raised when the license changes (initialization, activation, deactivation).
    /// </summary>
    public static event EventHandler<LicenseChangedEventArgs> Changed;

    #endregion

    #region Properties

    /// <summary>
    /// Gets the license status; not <see cref="LicenseStatus.Active"/> without an activated license.
    /// </summary>
    public static LicenseStatus Status
    {
      get
      {
        // Read once so that every check below sees the same state.
        LicenseState state = State;
        if (!state.IsLicensed)
        {
          return LicenseStatus.Unknown;
        }
        // Checked in order: no license, then disabled, then expired.
        if (state.IsDisabled)
        {
          return LicenseStatus.Disabled;
        }
        // Only expiring types can expire. The date is compared with today, so a license stays
        // active through its expiration day.
        if (GetIsExpiring(state.Type) && state.ExpirationDate < DateTime.Today)
        {
          return LicenseStatus.Expired;
        }
        return LicenseStatus.Active;
      }
    }

    /// <summary>
    /// Gets the license class; <see cref="LicenseClass.None"/> without an activated license.
    /// </summary>
    public static LicenseClass Class { get { return State.Class; } }

    /// <summary>
    /// Gets the license type.
    /// </summary>
    public static LicenseType Type { get { return State.Type; } }

    /// <summary>
    /// Gets the licensed product edition.
    /// </summary>
    public static LicenseProductEdition ProductEdition { get { return State.Edition; } }

    /// <summary>
    /// Gets the display name of the licensed product edition (empty without a license).
    /// </summary>
    public static string ProductEditionName { get { return State.EditionName; } }

    /// <summary>
    /// Gets the licensed feature options (empty without a license).
    /// </summary>
    public static string[] FeatureOptions { get { return (string[])State.FeatureOptions.Clone(); } }

    /// <summary>
    /// Gets the expiration date of an annual, evaluation, temporary or producer license.
    /// </summary>
    public static DateTime ExpirationDate { get { return State.ExpirationDate; } }

    /// <summary>
    /// Gets the maintenance expiration date of a permanent license.
    /// </summary>
    public static DateTime MaintenanceExpirationDate { get { return State.MaintenanceExpirationDate; } }

    /// <summary>
    /// Gets a value indicating whether the maintenance of the license has expired.
    /// </summary>
    public static bool IsMaintenanceExpired
    {
      // Without a license the date is MinValue, so the IsLicensed test keeps this false.
      get { return State.IsLicensed && State.MaintenanceExpirationDate < DateTime.Today; }
    }

    /// <summary>
    /// Gets the key of the activated license (empty without a license).
    /// </summary>
    public static string Key { get { return State.Key; } }

    /// <summary>
    /// Gets the customer name of the license (empty without a license).
    /// </summary>
    public static string CustomerName { get { return State.CustomerName; } }

    /// <summary>
    /// Gets the activation id the license service gave to this installation.
    /// </summary>
    public static Guid ActivationId { get { return State.ActivationId; } }

    /// <summary>
    /// Gets the activation date.
    /// </summary>
    public static DateTime ActivationDate { get { return State.ActivationDate; } }

    /// <summary>
    /// Gets the name of the machine the license is activated for (empty without a license).
    /// </summary>
    public static string MachineName { get { return State.MachineName; } }

    private static LicenseState State
    {
      get
      {
        lock (s_Lock)
        {
          // Loaded once on first use. Initialize reloads it.
          if (s_State == null)
          {
            // Load from the default license directory; the empty state stands while loading.
            s_State = LicenseState.Empty;
            // The LicenseDirectory setting overrides the default under the common application data
            // folder. Initialize replaces both.
            s_LicenseDirectory = GetSetting("LicenseDirectory",
              Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"CaldaVel", @"MiteTia", @"License"));
            s_State = LoadLicenseFile();
          }
          return s_State;
        }
      }
    }

    private static string LicenseFilePath
    {
      // Valid only once s_LicenseDirectory is set. Callers read State or run under the lock first.
      get { return Path.Combine(s_LicenseDirectory, LicenseFileName); }
    }

    #endregion

    #region Public Methods

    /// <summary>
    /// Loads the activated license of the product from the license directory.
    /// </summary>
    /// <param name="licenseDirectory">The directory that holds the license file.</param>
    /// <param name="product">The licensed product.</param>
    /// <param name="connectToSecurePort">True to reach license servers on their secure (HTTPS) port.</param>
    public static void Initialize(string licenseDirectory, LicenseProduct product, bool connectToSecurePort)
    {
      // Null and empty both raise ArgumentNullException.
      if (string.IsNullOrEmpty(licenseDirectory))
      {
        throw new ArgumentNullException("licenseDirectory");
      }

      LicenseState previous;
      LicenseState current;
      lock (s_Lock)
      {
        // Captured before the reload so OnChanged can report the differences. When nothing was
        // loaded yet, any license found counts as a change.
        previous = s_State ?? LicenseState.Empty;
        s_State = LicenseState.Empty;
        s_LicenseDirectory = licenseDirectory;
        s_Product = product;
        s_ConnectToSecurePort = connectToSecurePort;
        // Loaded under the lock, so a reader of State waits for the new directory's license.
        s_State = current = LoadLicenseFile();
      }
      // Raised after the lock is released, so no handler runs while the lock is held.
      OnChanged(previous, current);
    }

    /// <summary>
    /// Validates the form of a license key.
    /// </summary>
    /// <param name="licenseKey">The license key (<c>XXXXX-XXXXX-XXXXX-XXXXX-XXXXX</c>).</param>
    /// <returns>The class of license the key is for, or <see cref="LicenseClass.None"/> when the key is not valid.</returns>
    public static LicenseClass ValidateLicenseKey(string licenseKey)
    {
      // Lower case and surrounding blanks are accepted. Inner blanks fail the pattern.
      string key = (licenseKey ?? string.Empty).Trim().ToUpperInvariant();
      if (!KeyPattern.IsMatch(key))
      {
        return LicenseClass.None;
      }

      string characters = key.Replace("-", string.Empty);
      // The 25th character must equal the check character computed over the first 24.
      if (GetCheckCharacter(characters.Substring(0, characters.Length - 1)) != characters[characters.Length - 1])
      {
        return LicenseClass.None;
      }

      // The class comes from the first character alone. Whether the key was issued is decided only
      // by the service.
      return (characters[0] == 'V') ? LicenseClass.Volume : LicenseClass.Document;
    }

    /// <summary>
    /// Gets whether a feature option is enabled by the active license.
    /// </summary>
    /// <param name="featureOption">The feature option name.</param>
    /// <returns>True when the license is active and holds the feature option.</returns>
    public static bool GetIsFeatureOptionEnabled(string featureOption)
    {
      // Requires Active status, so an expired or disabled license enables no option even though it
      // lists them. Option names compare case-insensitively.
      return Status == LicenseStatus.Active && State.FeatureOptions.Contains(featureOption, StringComparer.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Gets whether the license service can be reached.
    /// </summary>
    public static bool GetIsInternetAvailable()
    {
      try
      {
        string address = LicenseServiceAddress;
        // A short timeout suits this reachability probe. Any failure, including a timeout, is
        // logged and reads as not available.
        using (LicenseServiceClient client = new LicenseServiceClient(CreateBinding(address, TimeSpan.FromSeconds(15)), address))
        {
          return client.Ping();
        }
      }
      catch (Exception ex)
      {
        Log.Warning("SoftwareLicense: license service not available: {0}", ex.Message);
        return false;
      }
    }

    /// <summary>
    /// Gets whether a license server answers.
    /// </summary>
    /// <param name="licenseServer">The license server name, address or URI.</param>
    public static bool VerifyLicenseServer(string licenseServer)
    {
      // A blank name returns false without a network call.
      if (string.IsNullOrWhiteSpace(licenseServer))
      {
        return false;
      }

      try
      {
        using (LicenseServerClient client = CreateLicenseServerClient(licenseServer, TimeSpan.FromSeconds(15)))
        {
          return client.Ping();
        }
      }
      catch (Exception ex)
      {
        Log.Warning("SoftwareLicense: license server {0} not available: {1}", licenseServer, ex.Message);
        return false;
      }
    }

    /// <summary>
    /// Activates a document license over the Internet through the license service.
    /// </summary>
    /// <param name="licenseKey">The license key.</param>
    /// <exception cref="CaldaVelException">The key is not valid, or the service refused the activation (the
    /// service's answer is in the exception's <c>Data["result"]</c>).</exception>
    public static void Activate(string licenseKey)
    {
      // The key is checked before any network call. An invalid key throws CaldaVelException.
      XmlDocument request = CreateRequest(licenseKey);

      string license;
      string result;
      string address = LicenseServiceAddress;
      try
      {
        using (LicenseServiceClient client = new LicenseServiceClient(CreateBinding(address, TimeSpan.FromMinutes(1)), address))
        {
          license = client.PostActivation(request.OuterXml, out result);
        }
      }
      catch (Exception ex)
      {
        // CaldaVelException passes through unchanged, and other failures are wrapped.
        throw CreateCommunicationFailure("activate the license with the license service", ex);
      }

      // An empty answer is a refusal, and result carries the service's reason.
      if (string.IsNullOrWhiteSpace(license))
      {
        throw CreateRefusal(result);
      }
      // The returned document is still checked for signature, machine and key before it is saved.
      InstallLicense(licenseKey, ParseLicense(license, result), null);
    }

    /// <summary>
    /// Activates a document license through a license server.
    /// </summary>
    /// <param name="licenseKey">The license key.</param>
    /// <param name="licenseServer">The license server name, address or URI.</param>
    /// <param name="activatedOnWeb">Set to true when the license server activated the license with the license service.</param>
    public static void Activate(string licenseKey, string licenseServer, out bool activatedOnWeb)
    {
      activatedOnWeb = false;
      if (string.IsNullOrWhiteSpace(licenseServer))
      {
        throw new ArgumentNullException("licenseServer");
      }

      XmlDocument request = CreateRequest(licenseKey);

      string answer;
      try
      {
        using (LicenseServerClient client = CreateLicenseServerClient(licenseServer, TimeSpan.FromMinutes(1)))
        {
          answer = client.ActivateLicense(new Uri(LicenseServiceAddress), request.OuterXml);
        }
      }
      catch (Exception ex)
      {
        throw CreateCommunicationFailure("activate the license with the license server", ex);
      }

      // The answer serves both as the license and, when it is not XML, as the refusal message.
      InstallLicense(licenseKey, ParseLicense(answer, answer), null);
      // Not reached when installation throws, so the value then stays false.
      activatedOnWeb = true;
    }

    /// <summary>
    /// Activates a document license from a license file made by the license service for an activation request
    /// (see <see cref="CreateActivationRequest"/>).
    /// </summary>
    /// <param name="licenseKey">The license key.</param>
    /// <param name="licenseFile">The license file.</param>
    public static void Activate(string licenseKey, Stream licenseFile)
    {
      // No request is built on this path, so the key's form is checked here.
      RequireValidKey(licenseKey);
      InstallLicense(licenseKey, ReadLicenseFile(licenseFile), null);
    }

    /// <summary>
    /// Activates a volume license from the customer's volume license file and its activation code.
    /// </summary>
    /// <param name="licenseKey">The volume license key.</param>
    /// <param name="licenseFile">The volume license file.</param>
    /// <param name="activationCode">The numeric activation code given with the file.</param>
    public static void Activate(string licenseKey, Stream licenseFile, string activationCode)
    {
      if (RequireValidKey(licenseKey) != LicenseClass.Volume)
      {
        throw new CaldaVelException("The license key is not a volume license key.");
      }
      // At least one digit and digits only. InstallLicense compares it exactly with the code in
      // the signed license.
      if (string.IsNullOrEmpty(activationCode) || !activationCode.All(char.IsDigit))
      {
        throw new CaldaVelException("The activation code is not valid.");
      }
      InstallLicense(licenseKey, ReadLicenseFile(licenseFile), activationCode);
    }

    /// <summary>
    /// Deactivates the activated license with the license service (or through a license server) and removes it
    /// from this machine. Without an activated license there is nothing to deactivate.
    /// </summary>
    /// <param name="licenseServer">The license server, or null or empty to use the license service.</param>
    /// <param name="deactivatedOnWeb">Set to true when the license was deactivated with the license service.</param>
    public static void Deactivate(string licenseServer, out bool deactivatedOnWeb)
    {
      deactivatedOnWeb = false;
      // Read once, and this same state is reported as previous to OnChanged.
      LicenseState previous = State;
      if (previous.License == null)
      {
        Log.Info("SoftwareLicense: no activated license to deactivate");
        return;
      }

      // The whole signed license document is sent.
      string license = previous.License.OuterXml;
      try
      {
        if (string.IsNullOrWhiteSpace(licenseServer))
        {
          string address = LicenseServiceAddress;
          using (LicenseServiceClient client = new LicenseServiceClient(CreateBinding(address, TimeSpan.FromMinutes(1)), address))
          {
            client.DeleteActivation(license);
          }
        }
        else
        {
          using (LicenseServerClient client = CreateLicenseServerClient(licenseServer, TimeSpan.FromMinutes(1)))
          {
            client.DeactivateLicense(new Uri(LicenseServiceAddress), license);
          }
        }
      }
      catch (Exception ex)
      {
        // On failure the license file and state stay as they were. The local license is removed
        // only after the remote call succeeds.
        throw CreateCommunicationFailure("deactivate the license", ex);
      }
      deactivatedOnWeb = true;

      lock (s_Lock)
      {
        // File.Delete does nothing when the file is already gone, so the state is still cleared.
        File.Delete(LicenseFilePath);
        s_State = LicenseState.Empty;
      }
      OnChanged(previous, LicenseState.Empty);
    }

    /// <summary>
    /// Creates an activation request for a license key, to be taken to the license service when this machine
    /// has no Internet connection.
    /// </summary>
    /// <param name="licenseKey">The license key.</param>
    /// <returns>The request, or null when the key is already activated on this machine.</returns>
    public static XmlDocument CreateActivationRequest(string licenseKey)
    {
      // Compared with the active key only. An expired or disabled license with the same key still
      // gets a request.
      if (Status == LicenseStatus.Active && string.Equals(Key, (licenseKey ?? string.Empty).Trim(), StringComparison.OrdinalIgnoreCase))
      {
        return null;
      }
      return CreateRequest(licenseKey);
    }

    /// <summary>
    /// Asks the license service (or a license server) for an update of the product.
    /// </summary>
    /// <param name="licenseServer">The license server, or null or empty to use the license service.</param>
    /// <param name="valid">Set to true when the activated license allows the update check.</param>
    /// <returns>The available update, or null.</returns>
    public static ProductUpdate CheckForProductUpdate(string licenseServer, out bool valid)
    {
      // Needs an active license with an activation id. A license without a parsable id has
      // Guid.Empty.
      valid = Status == LicenseStatus.Active && ActivationId != Guid.Empty;
      if (!valid)
      {
        return null;
      }

      // GetEntryAssembly is null when the process was started from unmanaged code. This library's
      // version is sent instead.
      Assembly assembly = Assembly.GetEntryAssembly() ?? typeof(SoftwareLicense).Assembly;
      string version = assembly.GetName().Version.ToString();
      ProductUpdate update;
      // Unlike the ping methods, communication errors here are not caught and reach the caller.
      if (string.IsNullOrWhiteSpace(licenseServer))
      {
        string address = LicenseServiceAddress;
        using (LicenseServiceClient client = new LicenseServiceClient(CreateBinding(address, TimeSpan.FromMinutes(1)), address))
        {
          client.GetProductUpdate(ActivationId, version, out update);
        }
      }
      else
      {
        using (LicenseServerClient client = CreateLicenseServerClient(licenseServer, TimeSpan.FromMinutes(1)))
        {
          client.GetProductUpdate(new Uri(LicenseServiceAddress), ActivationId, version, out update);
        }
      }
      return update;
    }

    /// <summary>
    /// Asks the license service (or a license server) for an update of the document library.
    /// </summary>
    /// <param name="licenseServer">The license server, or null or empty to use the license service.</param>
    /// <param name="valid">Whether the activated license allows the update check (see <see cref="CheckForProductUpdate"/>).</param>
    /// <param name="currentVersion">The version of the installed document library.</param>
    /// <returns>The available update, or null.</returns>
    public static ProductUpdate CheckForLibraryUpdate(string licenseServer, ref bool valid, string currentVersion)
    {
      // A caller's false skips the check, so the result of CheckForProductUpdate can be passed in.
      valid = valid && Status == LicenseStatus.Active && ActivationId != Guid.Empty;
      if (!valid)
      {
        return null;
      }

      ProductUpdate update;
      if (string.IsNullOrWhiteSpace(licenseServer))
      {
        string address = LicenseServiceAddress;
        using (LicenseServiceClient client = new LicenseServiceClient(CreateBinding(address, TimeSpan.FromMinutes(1)), address))
        {
          // The application name from the license is sent along with the library version.
          client.GetProductUpdateLibrary(ActivationId, currentVersion, State.Application, out update);
        }
      }
      else
      {
        using (LicenseServerClient client = CreateLicenseServerClient(licenseServer, TimeSpan.FromMinutes(1)))
        {
          client.GetProductUpdateLibrary(new Uri(LicenseServiceAddress), ActivationId, currentVersion, State.Application, out update);
        }
      }
      return update;
    }

    #endregion

    #region Private Methods

    private static string LicenseServiceAddress
    {
      // Read on every call rather than cached.
      get { return GetSetting("LicenseServiceAddress", DefaultLicenseServiceAddress); }
    }

    private static string GetSetting(string name, string defaultValue)
    {
      string value = null;
      try
      {
        // A broken configuration file counts as no setting rather than an error.
        value = ConfigurationManager.AppSettings[name];
      }
      catch (ConfigurationErrorsException)
      {
      }
      // A blank appSettings value falls through to the environment variable. A blank value there
      // gives the default.
      if (string.IsNullOrWhiteSpace(value))
      {
        value = Environment.GetEnvironmentVariable(name);
      }
      return string.IsNullOrWhiteSpace(value) ? defaultValue : value;
    }

    private static bool GetIsExpiring(LicenseType type)
    {
      // Only these types report Expired. Other types are judged by their maintenance date.
      return type == LicenseType.Annual || type == LicenseType.Evaluation || type == LicenseType.Temporary || type == LicenseType.Producer;
    }

    private static char GetCheckCharacter(string characters)
    {
      int sum = 0;
      for (int i = 0; i < characters.Length; i++)
      {
        // The key matched KeyPattern before this runs, so IndexOf never returns -1. Positions
        // weigh from 1: a prefix "A1" adds 10*1 + 1*2 = 12.
        sum += KeyCharacters.IndexOf(characters[i]) * (i + 1);
      }
      // The sum is never negative, so the index is 0 to 35. For example, a sum of 48 gives 48 % 36
      // = 12, which is 'C'.
      return KeyCharacters[sum % KeyCharacters.Length];
    }

    private static LicenseClass RequireValidKey(string licenseKey)
    {
      LicenseClass licenseClass = ValidateLicenseKey(licenseKey);
      if (licenseClass == LicenseClass.None)
      {
        throw new CaldaVelException("The license key is invalid.");
      }
      return licenseClass;
    }

    private static System.ServiceModel.Channels.Binding CreateBinding(string address, TimeSpan timeout)
    {
      // Transport security is used only for https addresses.
      WebHttpBinding binding = address.StartsWith("https:", StringComparison.OrdinalIgnoreCase)
        ? new WebHttpBinding(WebHttpSecurityMode.Transport)
        : new WebHttpBinding();
      binding.OpenTimeout = timeout;
      binding.SendTimeout = timeout;
      binding.ReceiveTimeout = timeout;
      // 4 * 1024 * 1024 = 4,194,304 bytes. A larger answer fails as a communication error.
      binding.MaxReceivedMessageSize = 4 * 1024 * 1024;
      binding.ReaderQuotas.MaxStringContentLength = 4 * 1024 * 1024;
      return binding;
    }

    private static LicenseServerClient CreateLicenseServerClient(string licenseServer, TimeSpan timeout)
    {
      string address = licenseServer.Trim();
      // A value with a scheme is used as given. A bare name or address gets a scheme, a port and
      // the LicenseServer path, for example http and port 8700 with no setting.
      if (address.IndexOf("://", StringComparison.Ordinal) < 0)
      {
        int port;
        string portSetting = GetSetting(s_ConnectToSecurePort ? "LicenseServerSecurePort" : "LicenseServerPort", null);
        // A missing or non-numeric port setting falls back to the default.
        if (!int.TryParse(portSetting, NumberStyles.Integer, CultureInfo.InvariantCulture, out port))
        {
          port = s_ConnectToSecurePort ? DefaultLicenseServerSecurePort : DefaultLicenseServerPort;
        }
        address = string.Format(CultureInfo.InvariantCulture, "{0}://{1}:{2}/LicenseServer/", s_ConnectToSecurePort ? "https" : "http", address, port);
      }
      return new LicenseServerClient(CreateBinding(address, timeout), address);
    }

    private static XmlDocument CreateRequest(string licenseKey)
    {
      LicenseClass licenseClass = RequireValidKey(licenseKey);

      XmlDocument request = new XmlDocument();
      XmlElement root = request.CreateElement("ActivationRequest");
      // The declaration must be appended before the root, because XmlDocument accepts it only as
      // the first node.
      request.AppendChild(request.CreateXmlDeclaration("1.0", "utf-8", null));
      request.AppendChild(root);
      AppendElement(root, "Product", (s_Product == LicenseProduct.MiteTia) ? "MiteTia" : s_Product.ToString());
      AppendElement(root, "Class", (licenseClass == LicenseClass.Volume) ? "Volume" : "Document");
      // The key is trimmed and upper-cased before encoding. ReadLicense decodes the key from the
      // license for comparison.
      AppendElement(root, "LicenseKey", new EnDeCoder().EncodeString(licenseKey.Trim().ToUpperInvariant()));
      AppendElement(root, "MachineName", Environment.MachineName);
      // Round-trip format in UTC.
      AppendElement(root, "RequestDate", DateTime.UtcNow.ToString("o", CultureInfo.InvariantCulture));
      return request;
    }

    private static void AppendElement(XmlElement parent, string name, string value)
    {
      XmlElement element = parent.OwnerDocument.CreateElement(name);
      element.InnerText = value;
      parent.AppendChild(element);
    }

    private static CaldaVelException CreateRefusal(string result)
    {
      // A blank reason gets a generic message, and the same text goes into Data["result"].
      string message = string.IsNullOrWhiteSpace(result) ? "The license was not activated." : result;
      CaldaVelException exception = new CaldaVelException(message);
      exception.Data["result"] = message;
      return exception;
    }

    private static CaldaVelException CreateCommunicationFailure(string action, Exception cause)
    {
      // A CaldaVelException is returned as it is, without logging or wrapping.
      if (cause is CaldaVelException)
      {
        return (CaldaVelException)cause;
      }
      Log.Warning(cause, "SoftwareLicense: could not {0}", action);
      return new CaldaVelException(cause, "Could not {0}: {1}", action, cause.Message);
    }

    private static XmlDocument ParseLicense(string license, string refusal)
    {
      XmlDocument document = new XmlDocument();
      // Whitespace must be kept because the signature covers the exact text. Dropping it would
      // make CheckSignature fail.
      document.PreserveWhitespace = true;
      try
      {
        // Null becomes empty, which fails to parse and so becomes a refusal.
        document.LoadXml(license ?? string.Empty);
      }
      catch (XmlException)
      {
        throw CreateRefusal(refusal);
      }
      return document;
    }

    private static XmlDocument ReadLicenseFile(Stream licenseFile)
    {
      if (licenseFile == null)
      {
        throw new ArgumentNullException("licenseFile");
      }

      XmlDocument document = new XmlDocument();
      // Kept for the signature check, as in ParseLicense.
      document.PreserveWhitespace = true;
      try
      {
        document.Load(licenseFile);
      }
      catch (XmlException ex)
      {
        // Only XML errors are wrapped. Stream read errors propagate as they are.
        throw new CaldaVelException("The license file is not valid: {0}", ex.Message);
      }
      return document;
    }

    private static void InstallLicense(string licenseKey, XmlDocument license, string activationCode)
    {
      string error;
      LicenseState current = ReadLicense(license, out error);
      if (current == null)
      {
        throw new CaldaVelException("The license is not valid: {0}", error);
      }
      // The key in the signed license must match the key entered. Case and surrounding blanks are
      // ignored.
      if (!string.Equals(current.Key, licenseKey.Trim(), StringComparison.OrdinalIgnoreCase))
      {
        throw new CaldaVelException("The license is not valid: it was issued for another license key.");
      }
      // Only volume activation passes a code, and null skips the check.
      if (activationCode != null && activationCode != current.ActivationCode)
      {
        throw new CaldaVelException("The activation code is not valid for this volume license.");
      }

      LicenseState previous;
      lock (s_Lock)
      {
        previous = State;
        // Creating an existing directory does nothing.
        Directory.CreateDirectory(s_LicenseDirectory);
        // Written as UTF-8 without a byte order mark. The state is replaced only after the file is
        // written, so a write failure leaves the old state.
        using (XmlTextWriter writer = new XmlTextWriter(LicenseFilePath, new UTF8Encoding(false)))
        {
          license.Save(writer);
        }
        s_State = current;
      }
      OnChanged(previous, current);
    }

    private static LicenseState LoadLicenseFile()
    {
      string path = LicenseFilePath;
      // A missing file gives Empty with no warning.
      if (!File.Exists(path))
      {
        return LicenseState.Empty;
      }

      try
      {
        XmlDocument license = new XmlDocument();
        // Kept for the signature check.
        license.PreserveWhitespace = true;
        license.Load(path);

        string error;
        LicenseState state = ReadLicense(license, out error);
        if (state == null)
        {
          Log.Warning("SoftwareLicense: license file {0} not loaded: {1}", path, error);
          return LicenseState.Empty;
        }
        return state;
      }
      catch (Exception ex)
      {
        Log.Warning("SoftwareLicense: license file {0} not loaded: {1}", path, ex.Message);
        return LicenseState.Empty;
      }
    }

    /// <summary>
    /// Verifies a license document (signature of the license service, this machine) and reads it.
    /// </summary>
    private static LicenseState ReadLicense(XmlDocument license, out string error)
    {
      XmlElement root = license.DocumentElement;
      // The signature must enclose the license, so the root itself is the Signature element.
      if (root == null || root.LocalName != "Signature" || root.NamespaceURI != XmlDsigNamespace)
      {
        error = "it is not signed";
        return null;
      }

      XmlNamespaceManager namespaces = new XmlNamespaceManager(license.NameTable);
      namespaces.AddNamespace("license", XmlDsigNamespace);
      // The prefix "license" is a local alias for the signature namespace. The file may use any
      // prefix.
      XmlElement info = root.SelectSingleNode("./license:Object[@Id='" + LicenseInfoId + "']", namespaces) as XmlElement;
      if (info == null)
      {
        error = "it holds no license information";
        return null;
      }

      try
      {
        SignedXml signedXml = new SignedXml(license);
        signedXml.LoadXml(root);
        // CheckSignature proves only what the signature references. This makes sure the Object
        // read below is among those references.
        bool referencesInfo = signedXml.SignedInfo.References.Cast<Reference>().Any(it => it.Uri == "#" + LicenseInfoId);
        using (RSACryptoServiceProvider key = new RSACryptoServiceProvider())
        {
          key.ImportParameters(new RSAParameters
          {
            Modulus = Convert.FromBase64String(LicenseServiceModulus),
            Exponent = Convert.FromBase64String(LicenseServiceExponent)
          });
          // Only the embedded public key is tried. Key information inside the document is not
          // used.
          if (!referencesInfo || !signedXml.CheckSignature(key))
          {
            error = "its signature is not the license service's";
            return null;
          }
        }
      }
      catch (CryptographicException ex)
      {
        error = ex.Message;
        return null;
      }

      LicenseState state = new LicenseState();
      state.License = license;
      state.Application = GetText(info, "Application/Name");
      state.MachineName = GetText(info, "Machine/Name");
      // The license is bound to the machine name, compared case-insensitively. Renaming the
      // machine stops the file from loading.
      if (!string.Equals(state.MachineName, Environment.MachineName, StringComparison.OrdinalIgnoreCase))
      {
        error = "it was issued for another machine";
        return null;
      }

      // Volume when an underscore-separated part of the application name is exactly "Volume".
      state.Class = state.Application.Split('_').Contains("Volume") ? LicenseClass.Volume : LicenseClass.Document;
      state.CustomerName = GetText(info, "Customer/Name");
      state.ActivationId = ParseGuid(GetText(info, "Activation/Id"));
      state.ActivationDate = ParseDate(GetText(info, "Activation/Date"));
      state.Key = new EnDeCoder().DecodeString(GetText(info, "CustomData/Item[@Name='lcd']"));

      // Without ServerData, the type and edition stay unknown, the dates stay MinValue and there
      // are no feature options.
      XmlNode data = info.SelectSingleNode("ServerData/LicenseData");
      if (data != null)
      {
        state.Type = ParseEnum(GetText(data, "Type"), LicenseType.Unknown);
        state.Edition = ParseEnum(GetText(data, "Edition"), LicenseProductEdition.Unknown);
        state.EditionName = GetText(data, "EditionName");
        state.IsDisabled = GetText(data, "Status") == LicenseStatus.Disabled.ToString();
        // A DemoLicense expiration date takes precedence when that element is present.
        state.ExpirationDate = ParseDate(GetText(data, (data.SelectSingleNode("DemoLicense") != null) ? "DemoLicense/ExpirationDate" : "ExpirationDate"));
        state.MaintenanceExpirationDate = ParseDate(GetText(data, "MaintenanceExpirationDate"));
        state.ActivationCode = GetText(data, "ActivationCode");
        state.FeatureOptions = data.SelectNodes("FeatureOptions/FeatureOption").Cast<XmlNode>().Select(it => it.InnerText.Trim()).ToArray();
      }
      if (string.IsNullOrEmpty(state.EditionName) && state.Edition != LicenseProductEdition.Unknown)
      {
        state.EditionName = state.Edition.ToString();
      }

      error = null;
      return state;
    }

    private static string GetText(XmlNode node, string xpath)
    {
      XmlNode found = node.SelectSingleNode(xpath);
      // A missing node gives an empty string, so the parsers fall back to their defaults.
      return (found != null) ? found.InnerText.Trim() : string.Empty;
    }

    private static DateTime ParseDate(string value)
    {
      DateTime date;
      // A date without a zone is read as UTC and returned in local time. Unparsable text gives
      // MinValue.
      return DateTime.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out date)
        ? date.ToLocalTime()
        : DateTime.MinValue;
    }

    private static Guid ParseGuid(string value)
    {
      Guid guid;
      return Guid.TryParse(value, out guid) ? guid : Guid.Empty;
    }

    private static T ParseEnum<T>(string value, T defaultValue) where T : struct
    {
      T result;
      // Case-insensitive. Enum.TryParse also accepts numeric text, including values not defined in
      // the enum.
      return Enum.TryParse(value, true, out result) ? result : defaultValue;
    }

    private static void OnChanged(LicenseState previous, LicenseState current)
    {
      // No event is raised when nothing differs, for example when the same file is reloaded.
      LicenseChangeType changes = LicenseChangeType.None;
      if (previous.Class != current.Class) changes |= LicenseChangeType.Class;
      if (previous.ExpirationDate != current.ExpirationDate) changes |= LicenseChangeType.ExpirationDate;
      // The comparison is order-sensitive, so reordered options count as a change.
      if (!previous.FeatureOptions.SequenceEqual(current.FeatureOptions)) changes |= LicenseChangeType.FeatureOptions;
      if (previous.Key != current.Key) changes |= LicenseChangeType.Key;
      if (previous.MaintenanceExpirationDate != current.MaintenanceExpirationDate) changes |= LicenseChangeType.MaintenanceExpirationDate;
      // Covers only licensed and disabled. Passing an expiration date raises no event.
      if (previous.IsLicensed != current.IsLicensed || previous.IsDisabled != current.IsDisabled) changes |= LicenseChangeType.Status;
      if (previous.Type != current.Type) changes |= LicenseChangeType.Type;

      // Copied first so that a handler removed meanwhile does not leave a null to call.
      EventHandler<LicenseChangedEventArgs> handler = Changed;
      if (changes != LicenseChangeType.None && handler != null)
      {
        // Static event, so the sender is null.
        handler(null, new LicenseChangedEventArgs(changes));
      }
    }

    #endregion

    #region LicenseState

    /// <summary>
    /// What a loaded license says.
    /// </summary>
    private sealed class LicenseState
    {
      /// <summary>
      /// Shared by every unlicensed state, and no shown code modifies it.
      /// </summary>
      public static readonly LicenseState Empty = new LicenseState();

      public XmlDocument License;
      public string Application = string.Empty;
      public LicenseClass Class = LicenseClass.None;
      public LicenseType Type = LicenseType.Unknown;
      public LicenseProductEdition Edition = LicenseProductEdition.Unknown;
      public string EditionName = string.Empty;
      /// <summary>
      /// An empty array rather than null, so Contains and SequenceEqual need no null checks.
      /// </summary>
      public string[] FeatureOptions = new string[0];
      public DateTime ExpirationDate = DateTime.MinValue;
      public DateTime MaintenanceExpirationDate = DateTime.MinValue;
      public bool IsDisabled;
      public string Key = string.Empty;
      public string CustomerName = string.Empty;
      public Guid ActivationId = Guid.Empty;
      public DateTime ActivationDate = DateTime.MinValue;
      public string MachineName = string.Empty;
      public string ActivationCode = string.Empty;

      public bool IsLicensed
      {
        // Licensed means a document passed ReadLicense. Other fields can still hold their
        // defaults.
        get { return License != null; }
      }
    }

    #endregion
  }
}
