/*
 * Fetches a license key from a license server in two HTTP steps. A form login, with the caller's
 * own license as the user name, yields a bearer token. That token then authorizes a JSON license
 * check, whose currentLicense is returned. The three small classes are the JSON shapes for these
 * calls. The method returns the key, or an empty string when either call answers with a status
 * other than 200, or a formatted error text when an exception occurs inside its try block.
 */
using Newtonsoft.Json;
using System;
using System.Globalization;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using FenveLin.Tools;

namespace FenveLin.CopyProtection
{
  public class LoginResponse
  {
    public bool success { get; set; }
    public string access_token { get; set; }
    public int expires_in { get; set; }
  }

  /// <summary>
  /// Json.NET writes the property under its declared name, so the body is {"version":...}; when
  /// reading responses, it matches names ignoring case.
  /// </summary>
  public class CheckLicenseRequest
  {
    public string version { get; set; }
  }

  public class CheckLicenseResponse
  {
    public string currentLicense { get; set; }
    public bool isValid { get; set; }
    public bool isAbo { get; set; }
    public bool isDemo { get; set; }
  }

  public class LicenseServerRequester
  {
    public static async Task<string> GetLicenseAsync(string ownLicense)
    {
      ParserGlobals.Instance.FileLog.Log(LogLevel.Info, "GetLicenseAsync", $" Begin");
      string license = null;
      try
      {
        // The client and its default headers live only for this call and are disposed of at the
        // end of the block.
        using (HttpClient client = new HttpClient())
        {
          string loginUrl = "https://licensing.example/api/token/login";
          string checkLicenseUrl = "https://licensing.example/api/licenseserver/v1/license/check";

          MultipartFormDataContent loginPostData = new MultipartFormDataContent();
          // The login form sends loginType 1, the caller's license as the username, and an empty
          // password.
          loginPostData.Add(new StringContent($"1"), "loginType");
          loginPostData.Add(new StringContent(ownLicense), "username");
          loginPostData.Add(new StringContent($""), "password");
          ParserGlobals.Instance.FileLog.Log(LogLevel.Info, "GetLicenseAsync", " logging in with license");
          HttpResponseMessage response = await client.PostAsync(loginUrl, loginPostData).ConfigureAwait(false);

          // Only status 200 counts as success. Any other code, even another 2xx code, returns an
          // empty string and skips the license check.
          if (response.StatusCode != System.Net.HttpStatusCode.OK)
          {
            ParserGlobals.Instance.FileLog.Log(LogLevel.Error, "GetLicenseAsync Error", string.Format(CultureInfo.CurrentCulture, "Could not connect: {0}.", response.StatusCode));
            license = "";
          }
          else
          {
            string loginResult = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
            var data = JsonConvert.DeserializeObject<LoginResponse>(loginResult);
            // The bearer token goes on DefaultRequestHeaders, so it must be set before the check
            // post below, which it then authorizes.
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", data.access_token);


            CheckLicenseRequest checkLicenseRequest = new CheckLicenseRequest()
            {
              version = "5.0",
            };

            string jsonified = JsonConvert.SerializeObject(checkLicenseRequest);
            StringContent content = new StringContent(jsonified, Encoding.UTF8, "application/json");

            response = await client.PostAsync(checkLicenseUrl, content).ConfigureAwait(false);
            if (response.StatusCode != System.Net.HttpStatusCode.OK)
            {
              ParserGlobals.Instance.FileLog.Log(LogLevel.Error, "GetLicenseAsync Error", string.Format(CultureInfo.CurrentCulture, "Could not check license: {0}.", response.StatusCode));
              license = "";
            }
            else
            {
              var checkLicenseResult = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
              var checkLicenseRespData = JsonConvert.DeserializeObject<CheckLicenseResponse>(checkLicenseResult);
              ParserGlobals.Instance.FileLog.Log(LogLevel.Info, "GetLicenseAsync", string.Format(CultureInfo.CurrentCulture, "HasLicense: {0}, IsValid: {1}, IsAbo: {2}, IsDemo: {3}", !string.IsNullOrEmpty(checkLicenseRespData.currentLicense), checkLicenseRespData.isValid, checkLicenseRespData.isAbo, checkLicenseRespData.isDemo));

              // The key is returned whatever isValid, isAbo and isDemo say, since those are only
              // logged. A response that has no currentLicense returns null.
              license = checkLicenseRespData.currentLicense;
            }
          }
        }
      }
      catch (Exception ex)
      {
        string message = GaebXmlData.StringHelper.Message(ex, 3);
        string retVal = string.Format(CultureInfo.CurrentCulture, "Fehler beim Versuch, eine neue Lizenz vom Server zu Laden: {0}.", message);
        ParserGlobals.Instance.FileLog.Log(LogLevel.Error, "GetLicenseAsync Error", retVal);
        // On any exception inside the try block, the returned string is this error text and not an
        // empty string.
        license = retVal;
      }

      ParserGlobals.Instance.FileLog.Log(LogLevel.Info, "GetLicenseAsync", " End");
      return license;
    }
  }
}
