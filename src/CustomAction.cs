/*
 * Implements Windows Installer custom actions that sign a user in to an online account, fill the
 * LICENSEKEYS combo box with the account's licenses, classify the chosen or typed key, and save
 * the chosen account data. State passes between actions only through session properties.
 * ValidateLANDETROAccount sets GFICLIENTID, GFICONTACT, AuthorizationToken and the combo rows.
 * CA_GetSelectedLicenseKey and CA_SetLandetroUnicornAccount later read those values back, so
 * validation must run first. Every public action returns Success; outcomes reach the installer UI
 * as "0"/"1" flag properties. SessionLogger routes all logging into the installer log through
 * Session.Log.
 */
using Microsoft.Deployment.WindowsInstaller;
using System;
using System.Collections.Specialized;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using System.Xml;
using LANDETRO.FaxMaker.Common.DataProviders;
using LANDETRO.FaxMaker.Common.Entities;
using LANDETRO.FaxMaker.Logging;
using LANDETRO.FaxMaker.UnicornIntegration;
using LANDETRO.FaxMaker.UnicornIntegration.Localization;
using Unicorn.AccountsApi.Client.Models.Dto;
using Unicorn.AccountsApi.Client.Helpers;
using Unicorn.AccountsApi.Client;

namespace LANDETRO.FaxMaker.CustomAction
{
    /// <summary>
    ///     Class containing the installation functions to be executed the by msi
    /// </summary>
    public class CustomActions
    {
        /// <summary>
        ///     This function validates the entered account credentials and fills the list of license keys
        /// </summary>
        /// <param name="session">MSI Installation object</param>
        /// <returns>Whether the custom action succeeded or not</returns>
        [CustomAction]
        public static ActionResult CA_ValidateLANDETROAccount(Session session)
        {
            // Custom actions are synchronous, so the async validation is waited on here until it
            // completes. Its result is always Success, so the UI must read USERISVALID and the
            // failure flags to learn the outcome.
            return ValidateLANDETROAccount(session).Result;
        }

        /// <summary>
        /// Classifies the license picked in the combo box and sets GFIKEYOK and INVALIDKEY for the
        /// dialog. The placeholder entry gives GFIKEYOK "0" but INVALIDKEY "0", so the UI can tell
        /// "nothing chosen" apart from "bad key".
        /// </summary>
        [CustomAction]
        public static ActionResult CA_GetSelectedLicenseKey(Session session)
        {
            session["LICENSEKEYS"] = session["LICENSEKEYS"];
            session["INVALIDKEY"] = "0";

            // PopulateLicencesinSelect writes the placeholder with the label as its value, so this
            // string comparison detects that no real license was chosen. Any other value is the
            // license JSON that GetLicenseType parses.
            if (session["LICENSEKEYS"] == Resource.lblPleaseChoose)
            {
                session["GFIKEYOK"] = "0";
                return ActionResult.Success;
            }

            LicenseCondition type = GetLicenseType(session);
            // Only ValidLicense and an unexpired Evaluation are accepted; for example, an
            // evaluation key past its end date gives GFIKEYOK "0" and INVALIDKEY "1".
            if ((type == LicenseCondition.InvalidLicense) ||
                (type == LicenseCondition.EvaluationExpired))
            {
                session["GFIKEYOK"] = "0";
                session["INVALIDKEY"] = "1";
            }
            else
            {
                session["GFIKEYOK"] = "1";
                session["INVALIDKEY"] = "0";
            }
            return ActionResult.Success;
        }

        /// <summary>
        /// Turns the JSON in LICENSEKEYS into a LicenseCondition by running the product key through
        /// the decoder. The steps must run in this order: Init, then Decode, then the evaluation
        /// checks. A failed Init, a failed Decode, or any exception, such as malformed JSON, yields
        /// InvalidLicense.
        /// </summary>
        private static LicenseCondition GetLicenseType(Session session)
        {
            LicenseCondition condition;

            try
            {
                int productId = 90;
                // The decoder has to be initialised with the product id before Decode is called; a
                // false return from Init ends the method with InvalidLicense.
                var keyDecoder = new GFD.Decoder();

                // initialise the key decoder
                if (!keyDecoder.Init(productId))
                {
                    session.Log("ProductId ({0}) could not be initialised", productId);
                    return LicenseCondition.InvalidLicense;
                }

                var license = LicenseHelper.FromJson<Unicorn.AccountsApi.Client.Models.License>(session["LICENSEKEYS"]);
                string key = license.ProductKey;

                if (!keyDecoder.Decode(key))
                {
                    session.Log("License key ({0}) could not be decoded", key);
                    return LicenseCondition.InvalidLicense;
                }

                // Expiry is checked only for evaluation keys; a decoded non-evaluation key is
                // ValidLicense whatever else it holds.
                if (keyDecoder.GetEvaluation())
                {
                    if (keyDecoder.IsEvalExpired())
                    {
                        session.Log("expired license key ({0})", key);
                        condition = LicenseCondition.EvaluationExpired;
                    }
                    else
                    {
                        condition = LicenseCondition.Evaluation;
                    }
                }
                else
                {
                    condition = LicenseCondition.ValidLicense;
                }
            }
            catch (Exception ex)
            {
                condition = LicenseCondition.InvalidLicense;
                session.Log(ex.ToString());
            }
            return condition;
        }

        /// <summary>
        /// Sets GFIVALIDLENGTH to "1" only when both login and password have at least 6 characters.
        /// For example, login "admin" (5 characters) gives "0" even with a long password.
        /// </summary>
        [CustomAction]
        public static ActionResult CA_CheckLength(Session session)
        {
            if (session["GFILOGIN"].Length < 6 || session["GFIPASSWORD"].Length < 6)
                session["GFIVALIDLENGTH"] = "0";
            else
                session["GFIVALIDLENGTH"] = "1";

            return ActionResult.Success;
        }

        /// <summary>
        /// Turns the KEYOK property into INVALIDKEY. Only the exact value "0" marks the key
        /// invalid; any other value, including an empty one, gives "0".
        /// </summary>
        [CustomAction]
        public static ActionResult CA_ManualKeyStatus(Session session)
        {
            if (session["KEYOK"] == "0")
                session["INVALIDKEY"] = "1";
            else
                session["INVALIDKEY"] = "0";

            return ActionResult.Success;
        }

        /// <summary>
        /// Saves the account data through UnicornAccountDataProvider. Exceptions are only logged,
        /// and the action still returns Success, so a failure here does not stop the installation.
        /// </summary>
        [CustomAction]
        public static ActionResult CA_SetLandetroUnicornAccount(Session session)
        {
            SessionLogger logger = new SessionLogger(session);
            ActionResult result = ActionResult.Success;

            try
            {
                UnicornAccountData data;

                // An empty LICENSEKEY means the user chose from the combo box rather than typing a
                // key. The data then comes from properties set during account validation
                // (GFICLIENTID, GFICONTACT) and from the selected license JSON.
                if (string.IsNullOrEmpty(session["LICENSEKEY"])) // not manually entered
                {
                    var license = LicenseHelper.FromJson<Unicorn.AccountsApi.Client.Models.License>(session["LICENSEKEYS"]);
                    data = new UnicornAccountData()
                    {
                        ClientId = session["GFICLIENTID"],
                        LicenseKey = license.ProductKey,
                        Username = session["GFILOGIN"],
                        Password = session["GFIPASSWORD"],
                        UnicornLicense = session["LICENSEKEYS"],
                        UnicornContact = session["GFICONTACT"],
                    };
                }
                else
                {
                    // For a typed key only the key itself is stored; the account fields are left
                    // empty because no sign-in data applies.
                    data = new UnicornAccountData()
                    {
                        ClientId = string.Empty,
                        LicenseKey = session["LICENSEKEY"],
                        Username = string.Empty,
                        Password = string.Empty,
                        UnicornLicense = string.Empty,
                        UnicornContact = string.Empty,
                    };
                }

                var dataProvider = new UnicornAccountDataProvider();
                dataProvider.Set(data);
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }

            return result;
        }

        /// <summary>
        /// Because of Conditional("DEBUG"), calls to this method are compiled away in callers built
        /// without the DEBUG symbol.
        /// </summary>
        [Conditional("DEBUG")]
        public static void LaunchDebugger()
        {
            System.Diagnostics.Debugger.Launch();
            System.Diagnostics.Debugger.Break();
        }

        /// <summary>
        /// Signs in with GFILOGIN and GFIPASSWORD, then fetches the contact details, then fills the
        /// combo box. The results are reported through session properties rather than the return
        /// value.
        /// </summary>
        private static async Task<ActionResult> ValidateLANDETROAccount(Session session)
        {
            // Flags are cleared first so that values from an earlier attempt in the same session
            // do not carry over to this one.
            session["NOKEYFOUND"] = "0";
            session["FAILEDTOUPGRADE"] = "0";
            session["INVALIDKEY"] = "0";
            session["GFICONNECTIONFAIL"] = "0";

            ActionResult result = ActionResult.Success;

            SessionLogger logger = new SessionLogger(session);
            try
            {
                logger.Info(string.Format("Is64BitProcess={0}", Environment.Is64BitProcess));

                var client = new UnicornClient(logger);
                // A fresh client id is made on every attempt; it is stored in GFICLIENTID only
                // after the sign-in succeeds.
                var clientId = Guid.NewGuid().ToString();

                // Connection settings are read from the service config file next to this assembly;
                // a missing file throws, and the catch below logs it.
                var appSettings = GetAppSettings();
                var settings = new UnicornConfigurationSettings(clientId, appSettings)
                {
                    LANDETROUserName = session["GFILOGIN"],
                    LANDETROPassword = session["GFIPASSWORD"]
                };

                var resultObj = await client.ValidateLANDETROAccount(settings, false);

                // On a failed sign-in the flags are set and the method returns early, so the combo
                // box keeps its previous rows.
                if (resultObj.IsSuccess == false)
                {
                    HandleFailedResponse(resultObj, session);
                    return result;
                }

                session["USERISVALID"] = "1";
                session["AuthorizationToken"] = resultObj.AuthenticationToken;
                session["GFICLIENTID"] = clientId;

                // The contact lookup uses the same settings after a successful sign-in. If it
                // fails, USERISVALID is reset to "0", but the license list is still filled below.
                var contResp = await client.GetContactDetails(settings);
                if (contResp.Result.IsSuccess == false)
                {
                    UnicornClient.ResponseFailed(resultObj, contResp, "LicensingConfirm", "GetContactDetails", logger);
                    HandleFailedResponse(resultObj, session);
                }
                else
                {
                    session["GFICONTACT"] = LicenseHelper.ToJson(contResp.Contact);
                }

                // Licenses come from the sign-in result, not from the contact response.
                PopulateLicencesinSelect(session, resultObj.LicenseKeys, logger);
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }

            return result;
        }

        /// <summary>
        /// Sets USERISVALID to "0" and raises at most one cause flag. The checks run in order, so a
        /// result that is both a network failure and an invalid password only sets
        /// GFICONNECTIONFAIL.
        /// </summary>
        private static void HandleFailedResponse(UnicornIntegrationResult result, Session session)
        {
            session["USERISVALID"] = "0";

            if (result.IsNetworkFailed)
            {
                session["GFICONNECTIONFAIL"] = "1";
            }
            else if (result.IsInvalidPassword || result.IsInvalidUsername)
            {
                session["GFIWRONGPASSWORD"] = "1";
            }
            else if (result.NoKeyFound)
            {
                session["NOKEYFOUND"] = "1";
            }
            else if (result.IsFailedToUpgrade)
            {
                session["NOKEYFOUND"] = "1";
            }
        }

        /// <summary>
        /// Rebuilds the LICENSEKEYS combo box rows. First comes a placeholder, then one row per
        /// license until the first expired one. Each row's value is the license as JSON, so later
        /// actions can parse the selection back with LicenseHelper.FromJson.
        /// </summary>
        private static void PopulateLicencesinSelect(Session session, System.Collections.Generic.List<Unicorn.AccountsApi.Client.Models.License> licenses, IFaxMakerLogger logger)
        {
            // Old LICENSEKEYS rows are deleted first so that repeated validations do not pile up
            // duplicate entries.
            View view = session.Database.OpenView("DELETE FROM ComboBox WHERE ComboBox.Property='LICENSEKEYS'");
            view.Execute();

            // The SELECT view is what the temporary inserts below go through; it stays open until
            // Close at the end.
            view = session.Database.OpenView("SELECT * FROM ComboBox");
            view.Execute();

            // Add chooose option
            int index = 1;
            // Record fields are Property, Order, Value and Text. The placeholder uses Order 1, and
            // its value equals its label, which CA_GetSelectedLicenseKey relies on.
            Record record = session.Database.CreateRecord(4);
            record.SetString(1, "LICENSEKEYS");
            record.SetInteger(2, index);
            record.SetString(3, Resource.lblPleaseChoose);
            record.SetString(4, Resource.lblPleaseChoose);
            // InsertTemporary rows exist only for this installer session and are not saved to the
            // package database.
            view.Modify(ViewModifyMode.InsertTemporary, record);
            index++;

            var dir = GetCurrentDir();

            // Then add all the licences
            foreach (var license in licenses)
            {
                // The loop stops at the first expired license, so no license after it in the list
                // is added, even an unexpired one.
                if (license.IsExpired == true)
                    break;

                string licenseText = GetLicenseText(license, logger, dir);
                record = session.Database.CreateRecord(4);
                record.SetString(1, "LICENSEKEYS");
                record.SetInteger(2, index);
                record.SetString(3, LicenseHelper.ToJson(license));
                record.SetString(4, licenseText);
                view.Modify(ViewModifyMode.InsertTemporary, record);
                index++;
            }
            view.Close();
        }

        /// <summary>
        /// Builds the display text for a combo row. If LicenseHelper throws, the error is logged
        /// and the raw product key is shown instead, so that license still gets an entry.
        /// </summary>
        private static string GetLicenseText(Unicorn.AccountsApi.Client.Models.License license, IFaxMakerLogger logger, string baseDir)
        {
            try
            {
                return LicenseHelper.GetSelectManualLicense(license.ProductKey, !license.IsExpired, baseDir);
            }
            catch (Exception ex)
            {
                logger.Error(string.Format("Failed on LicenseHelper.GetSelectManualLicense with licenseKey={0}. Error={1}", license.ProductKey, ex.ToString()));
                return license.ProductKey;
            }
        }

        /// <summary>
        /// Determines if we upgrage free to paid license or renewing a paid license.
        /// </summary>
        /// <param name="session"></param>
        /// <param name="productKey"></param>
        /// <returns></returns>
        private static async Task<bool> CA_IsUpgradingPrevousbuild(Session session, string productKey)
        {
            if (session["UPGRADINGPREVIOUSBUILD"] != "1")
            {
                return true;
            }

            var unicornClient = new AccountsApiClient(session["GFICLIENTID"], "FAX", null, new StagingConfiguration("https://api.accounts.example/accounts/v2", "/auth/token", 60000), null);

            var verifyFreeLicenseUpgradeRequest = new VerifyFreeLicenseUpgradeRequest()
            {
                AuthorizationToken = session["AuthorizationToken"],
                ProductKey = productKey
            };

            var verifyFreeLicenseUpgradeResponse = await unicornClient.VerifyFreeLicenseUpgradeAsync(verifyFreeLicenseUpgradeRequest);

            // The answer is true only when the verify call reports success; an exception from the
            // call is not caught here.
            if (verifyFreeLicenseUpgradeResponse.Result.IsSuccess)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// The settings file is looked for in the given directory, which callers take from
        /// GetCurrentDir.
        /// </summary>
        public static string GetAppSettingsPath(string currentDir)
        {
            return Path.Combine(currentDir, "WCF.UnicornConnector.Service.dll.config");
        }

        public static NameValueCollection GetAppSettings()
        {
            return GetAppSettings(GetAppSettingsPath(GetCurrentDir()));
        }

        /// <summary>
        /// Uses the location of the executing assembly, that is, wherever the installer loaded this
        /// custom action DLL from, rather than the process working directory.
        /// </summary>
        public static string GetCurrentDir()
        {
            var currentLocation = Assembly.GetExecutingAssembly().Location;
            return Path.GetDirectoryName(currentLocation);
        }

        /// <summary>
        /// Reads each add-style entry under /configuration/appSettings into a NameValueCollection.
        /// The file must contain that element, or SelectSingleNode returns null and the loop
        /// throws.
        /// </summary>
        private static NameValueCollection GetAppSettings(string path)
        {
            var nameValueCollection = new NameValueCollection();

            var doc = new XmlDocument();
            // With no XmlResolver, the loader does not fetch external resources that the document
            // refers to.
            doc.XmlResolver = null;
            doc.Load(path);

            foreach (XmlNode node in doc.SelectSingleNode("/configuration/appSettings").ChildNodes)
            {
                // Comment nodes have null Attributes and are skipped. For entries with the same
                // key, Add keeps both values, and reading that key returns them joined with
                // commas.
                if (node.Attributes != null && node.Attributes.Count >= 2)
                {
                    nameValueCollection.Add(node.Attributes["key"].Value, node.Attributes["value"].Value);
                }
            }

            return nameValueCollection;
        }
    }

    /// <summary>
    /// Adapts IFaxMakerLogger to the installer log. Every message goes to Session.Log with a level
    /// prefix such as "INFO: " or "ERROR: ".
    /// </summary>
    public class SessionLogger : IFaxMakerLogger
    {
        private readonly Session session;

        public SessionLogger(Session session)
        {
            this.session = session;
            // Setters are private and every level is switched on here, so the IsXxxEnabled checks
            // in the methods below pass for every instance.
            IsDebugEnabled = true;
            IsInfoEnabled = true;
            IsWarnEnabled = true;
            IsErrorEnabled = true;
            IsFatalEnabled = true;
        }

        public bool IsDebugEnabled
        {
            get;
            private set;
        }

        public bool IsInfoEnabled
        {
            get;
            private set;
        }

        public bool IsWarnEnabled
        {
            get;
            private set;
        }

        public bool IsErrorEnabled
        {
            get;
            private set;
        }

        public bool IsFatalEnabled
        {
            get;
            private set;
        }

        public void Info(string fmt, params object[] args)
        {
            if (IsInfoEnabled == false)
                return;

            // With no args the text is logged as is rather than formatted. A message with braces,
            // such as a JSON body, therefore does not throw a FormatException.
            string message = args.Length == 0 ? fmt : string.Format(fmt, args);
            session.Log(string.Format("INFO: {0}", message));
        }

        public void InfoForce(string fmt, params object[] args)
        {
            string message = args.Length == 0 ? fmt : string.Format(fmt, args);
            session.Log(string.Format("INFO: {0}", message));
        }

        public void Info(object message)
        {
            // message.ToString() binds to Info(string, params object[]) with no args rather than
            // back to this overload, so the text is logged raw.
            this.Info(message.ToString());
        }

        public void Info(object format, System.Exception exception)
        {
            // The exception is passed as argument {0}, so it appears only where the format string
            // has that placeholder.
            this.Info(format.ToString(), new object[] { exception });
        }

        public void Info(string format, string arg0)
        {
            // An explicit array is needed: Info(format, arg0) would bind to this same overload and
            // recurse without end.
            this.Info(format, new object[] { arg0 });
        }

        public void InfoFormat(string fmt, params object[] args)
        {
            this.Info(fmt, args);
        }

        public void InfoFormat(string format, object arg0)
        {
            // arg0 has compile-time type object, so it is wrapped as a one-element params array
            // rather than taken as the array itself.
            this.Info(format, arg0);
        }

        public void InfoFormat(string format, object arg0, object arg1)
        {
            this.Info(format, arg0, arg1);
        }

        public void InfoFormat(string format, object arg0, object arg1, object arg2)
        {
            this.Info(format, arg0, arg1, arg2);
        }

        public void InfoFormat(IFormatProvider provider, string format, params object[] args)
        {
            // The text is formatted with the provider first, then passed on with no args, so
            // braces left in the result are not formatted a second time.
            string msg = string.Format(provider, format, args);
            this.Info(msg);
        }

        public void Warn(string fmt, params object[] args)
        {
            if (IsWarnEnabled == false)
                return;

            string message = args.Length == 0 ? fmt : string.Format(fmt, args);
            session.Log(string.Format("WARNING: {0}", message));
        }

        public void Warn(object message)
        {
            this.Warn(message.ToString());
        }

        public void Warn(object format, System.Exception exception)
        {
            this.Warn(format.ToString(), new object[] { exception });
        }

        public void Warn(string format, string arg0)
        {
            // Same explicit array as in Info(string, string), to avoid calling itself.
            this.Warn(format, new object[] { arg0 });
        }

        public void WarnFormat(string fmt, params object[] args)
        {
            this.Warn(fmt, args);
        }

        public void WarnFormat(string format, object arg0)
        {
            this.Warn(format, arg0);
        }

        public void WarnFormat(string format, object arg0, object arg1)
        {
            this.Warn(format, arg0, arg1);
        }

        public void WarnFormat(string format, object arg0, object arg1, object arg2)
        {
            this.Warn(format, arg0, arg1, arg2);
        }

        public void WarnFormat(IFormatProvider provider, string format, params object[] args)
        {
            string msg = string.Format(provider, format, args);
            this.Warn(msg);
        }

        public void Error(string fmt, params object[] args)
        {
            if (IsErrorEnabled == false)
                return;

            string message = args.Length == 0 ? fmt : string.Format(fmt, args);
            session.Log(string.Format("ERROR: {0}", message));
        }

        public void Error(string format, string arg0)
        {
            this.Error(format, new object[] { arg0 });
        }

        public void Error(object message)
        {
            this.Error(message.ToString());
        }

        public void Error(object format, System.Exception exception)
        {
            // Calls Error(string, Exception), which turns the exception into text and formats it
            // into {0} through Error(string, string).
            this.Error(format.ToString(), exception);
        }

        public void Error(System.Exception ex)
        {
            // Logs the full exception text, including its stack trace, with no formatting step.
            this.Error(ex.ToString());
        }

        public void Error(string format, System.Exception ex)
        {
            this.Error(format, ex.ToString());
        }

        public void ErrorFormat(string fmt, params object[] args)
        {
            this.Error(fmt, args);
        }

        public void ErrorFormat(string format, object arg0)
        {
            this.Error(format, arg0);
        }

        public void ErrorFormat(string format, object arg0, object arg1)
        {
            this.Error(format, arg0, arg1);
        }

        public void ErrorFormat(string format, object arg0, object arg1, object arg2)
        {
            this.Error(format, arg0, arg1, arg2);
        }

        public void ErrorFormat(IFormatProvider provider, string format, params object[] args)
        {
            string msg = string.Format(provider, format, args);
            this.Error(msg);
        }

        /// <summary>
        /// Compiled out of non-DEBUG builds; it always formats, so a message with stray braces
        /// would throw here.
        /// </summary>
        [Conditional("DEBUG")]
        private void InternalDebugLogging(string fmt, object[] args)
        {
            if (IsDebugEnabled == false)
                return;

            string message = string.Format(fmt, args);
            session.Log(string.Format("DEBUG: {0}", message));
        }

        [Conditional("DEBUG")]
        private void InternalVerboseLogging(string fmt, object[] args)
        {
            if (IsDebugEnabled == false)
                return;

            string message = string.Format(fmt, args);
            session.Log(string.Format("VERBOSE: {0}", message));
        }

        /// <summary>
        /// Debug and Verbose write nothing, so every Debug overload that forwards here logs nothing
        /// either.
        /// </summary>
        public void Debug(string fmt, params object[] args)
        {
        }

        public void Verbose(string fmt, params object[] args)
        {
        }

        public void Debug(object message)
        {
            this.Debug(message.ToString());
        }

        public void Debug(object format, System.Exception exception)
        {
            this.Debug(format.ToString(), exception.ToString());
        }

        public void Debug(string format, string arg0)
        {
            this.Debug(format, new object[] { arg0 });
        }

        public void DebugFormat(string fmt, params object[] args)
        {
            this.Debug(fmt, args);
        }

        public void DebugFormat(string format, object arg0)
        {
            this.Debug(format, arg0);
        }

        public void DebugFormat(string format, object arg0, object arg1)
        {
            this.Debug(format, arg0, arg1);
        }

        public void DebugFormat(string format, object arg0, object arg1, object arg2)
        {
            this.Debug(format, arg0, arg1, arg2);
        }

        public void DebugFormat(IFormatProvider provider, string format, params object[] args)
        {
            string msg = string.Format(provider, format, args);
            this.Debug(msg);
        }

        /// <summary>
        /// Unlike the other levels, this overload always formats, even with an empty args array.
        /// Calls with no args bind to Fatal(string) instead.
        /// </summary>
        public void Fatal(string fmt, params object[] args)
        {
            if (IsFatalEnabled == false)
                return;

            string message = string.Format(fmt, args);
            session.Log(string.Format("ERROR FATAL: {0}", message));
        }

        public void Fatal(string msg)
        {
            if (IsFatalEnabled == false)
                return;

            session.Log(string.Format("ERROR FATAL: {0}", msg));
        }

        public void Fatal(string format, System.Exception ex)
        {
            // Goes through Fatal(string, string), which puts the exception text into placeholder
            // {0}.
            this.Fatal(format, ex.ToString());
        }

        public void Fatal(object message)
        {
            this.Fatal(message.ToString());
        }

        public void Fatal(object format, System.Exception exception)
        {
            this.Fatal(format.ToString(), new object[] { exception });
        }

        public void Fatal(string format, string arg0)
        {
            // Explicit array avoids recursing into this same overload.
            this.Fatal(format, new object[] { arg0 });
        }

        public void FatalFormat(string format, params object[] args)
        {
            this.Fatal(format, args);
        }

        public void FatalFormat(string format, object arg0)
        {
            this.Fatal(format, arg0);
        }

        public void FatalFormat(string format, object arg0, object arg1)
        {
            this.Fatal(format, arg0, arg1);
        }

        public void FatalFormat(string format, object arg0, object arg1, object arg2)
        {
            this.Fatal(format, arg0, arg1, arg2);
        }

        /// <summary>
        /// Formats with the provider, then logs through Fatal(string) without formatting a second
        /// time.
        /// </summary>
        public void FatalFormat(IFormatProvider provider, string format, params object[] args)
        {
            string msg = string.Format(provider, format, args);
            this.Fatal(msg);
        }
    }
}
