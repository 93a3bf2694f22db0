/*
 * Builds, reads and checks license codes and trial periods. A license is five key=value fields,
 * each followed by '&', encrypted with AES.EncryptAES. Parsing turns the code back into a
 * dictionary that always holds all five keys, empty where absent. License_Validation checks the
 * license's comma-separated MAC list against the local list, of the form GetMAC returns, and, for
 * time-limited licenses, the expiry date against a today string from the caller. The trial methods
 * use an install day kept under the current user's registry by SetInstallDay. Validators return a
 * bool and append Korean message lines to a ref string.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Net.NetworkInformation;

namespace DorsaLin
{
    public static class Auth
    {
        /// <summary>
        /// Builds
        /// "program_name=…&amp;unlimit_yn=…&amp;expiry_date=…&amp;email=…&amp;mac_address=…&amp;"
        /// with values inserted as given, then encrypts it. Values must not contain '&amp;' or '='
        /// because Parsing splits on those characters. Several MAC addresses go in one value,
        /// separated by commas. Returns an empty string if encryption throws.
        /// </summary>
        public static string Generator(string program_name, string unlimit_yn, string expiry_date, string email, string mac_address)
        {
            string CleanText = "";
            string EncText = "";

            CleanText += string.Format("program_name={0}&", program_name);
            CleanText += string.Format("unlimit_yn={0}&", unlimit_yn);
            CleanText += string.Format("expiry_date={0}&", expiry_date);
            CleanText += string.Format("email={0}&", email);
            CleanText += string.Format("mac_address={0}&", mac_address);

            try
            {
                EncText = AES.EncryptAES(CleanText);
            }
            catch (Exception exe)
            {
                Console.WriteLine("Error: {0}", exe.Message);
            }
            return EncText;
        }
        /// <summary>
        /// If decryption fails, CleanText stays empty, the loop finds nothing, and every one of the
        /// five values comes back as an empty string.
        /// </summary>
        public static Dictionary<string, string> Parsing(string encrypt_license_code)
        {
            Dictionary<string, string> dic = new Dictionary<string, string>();

            string CleanText = "";
            try
            {
                CleanText = AES.DecryptAES(encrypt_license_code);
            }
            catch (Exception exe)
            {
                Console.WriteLine("Error: {0}", exe.Message);
            }

            string program_name = "";
            string unlimit_yn = "";
            string expiry_date = "";
            string email = "";
            string mac_address = "";
            // Empty tokens, such as the one after the trailing '&', are skipped; unknown keys are
            // ignored, and a repeated key keeps its last value.
            foreach (string val1 in CleanText.Split('&'))
            {
                if (val1 != "")
                {
                    string[] val = val1.Split('=');
                    if (val[0] != "")
                    {
                        if (val[0] == "program_name")
                        { program_name = val[1]; }
                        else if (val[0] == "unlimit_yn")
                        { unlimit_yn = val[1]; }
                        else if (val[0] == "expiry_date")
                        { expiry_date = val[1]; }
                        else if (val[0] == "email")
                        { email = val[1]; }
                        else if (val[0] == "mac_address")
                        { mac_address = val[1]; }
                    }
                }
            }
            // The result always has exactly these five keys, so lookups by these names in the
            // other methods find an entry.
            dic.Add("program_name", program_name);
            dic.Add("unlimit_yn", unlimit_yn);
            dic.Add("expiry_date", expiry_date);
            dic.Add("email", email);
            dic.Add("mac_address", mac_address);

            return dic;
        }

        /// <summary>
        /// Produces one "key=value" line per field, ending in CRLF, for display; an empty code
        /// gives an empty string.
        /// </summary>
        public static string LicenseParsing(string encrypt_license_code)
        {
            string validation_info = "";
            if (encrypt_license_code != "")
            {
                Dictionary<string, string> dic = Auth.Parsing(encrypt_license_code);
                try
                {
                    validation_info += "program_name=" + dic["program_name"] + "\r\n";
                    validation_info += "unlimit_yn=" + dic["unlimit_yn"] + "\r\n";
                    validation_info += "expiry_date=" + dic["expiry_date"] + "\r\n";
                    validation_info += "email=" + dic["email"] + "\r\n";
                    validation_info += "mac_address=" + dic["mac_address"] + "\r\n";
                }
                catch (Exception)
                {
                }

            }
            return validation_info;

        }
        /// <summary>
        /// PhysicalAddress.ToString gives uppercase hex digits without separators; adapters with no
        /// address give an empty string and are left out.
        /// </summary>
        public static string GetMAC()
        {
            int cnt = 0;
            string strMac = "";

            foreach (NetworkInterface adapter in NetworkInterface.GetAllNetworkInterfaces())
            {
                string sMacAddress = adapter.GetPhysicalAddress().ToString();
                if (sMacAddress != "")
                {
                    strMac += adapter.GetPhysicalAddress() + ",";
                    cnt++;
                }
            }
            // Removes the trailing comma, so two adapters give "X,Y"; with no adapters the result
            // is an empty string.
            if (cnt > 0)
            {
                strMac = strMac.Substring(0, strMac.Length - 1);
            }
            return strMac;
        }

        /// <summary>
        /// Reads the InstallDay value under HKEY_CURRENT_USER\SOFTWARE\&lt;program_name&gt;;
        /// returns an empty string if the key or the value is missing.
        /// </summary>
        public static string GetInstallDay(string program_name)
        {
            string strInstallDay = string.Empty;

            using (RegistryKey rkey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"SOFTWARE\" + program_name, true))
            {
                if ((rkey != null) && (rkey.GetValue("InstallDay") != null))
                {
                    strInstallDay = rkey.GetValue("InstallDay").ToString();
                }
            }
            return strInstallDay;
        }
        /// <summary>
        /// Replaces the InstallDay value, creating the SOFTWARE\&lt;program_name&gt; key under the
        /// current user if needed; any exception is printed and swallowed, so callers get no
        /// failure signal.
        /// </summary>
        public static void SetInstallDay(string program_name, string str_install_day)
        {
            try
            {
                using (RegistryKey rkey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"SOFTWARE\" + program_name, true))
                {
                    if (rkey != null)
                    {
                        if (rkey.GetValue("InstallDay") != null)
                        {
                            rkey.DeleteValue("InstallDay", false);
                        }
                        rkey.SetValue("InstallDay", str_install_day);

                    }
                    else
                    {
                        using (RegistryKey rkey2 = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(@"SOFTWARE").CreateSubKey(program_name))
                        {
                            rkey2.SetValue("InstallDay", str_install_day);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }

            return;
        }
        /// <summary>
        /// Messages are appended to validation_result, never reset, so the caller's initial text
        /// stays in front. The result is true only when no step sets error.
        /// </summary>
        public static bool License_Validation(ref string validation_result, string license_code, string program_name, string my_mac, string str_today)
        {
            bool res = false;
            bool error = false;
            if (license_code != "")
            {
                Dictionary<string, string> dic = Auth.Parsing(license_code);
                // Both lists are compared after Trim and ToLower, so "AA" and " aa" match.
                string[] My_mac = my_mac.Split(',');
                try
                {

                    string strProgram_name = dic["program_name"];
                    string unlimit_yn = dic["unlimit_yn"];
                    string expiry_date = dic["expiry_date"];
                    string email = dic["email"];
                    string mac_address = dic["mac_address"];

                    string[] Licenes_MAC = mac_address.Split(',');
                    bool matched_mac = false;
                    string matched_mac_address = "";
                    // The break leaves only the inner loop, so the outer loop continues and
                    // matched_mac_address ends as the local address matching the last matching
                    // license entry.
                    for (int i = 0; i < Licenes_MAC.Length; i++)
                    {
                        for (int j = 0; j < My_mac.Length; j++)
                        {
                            if (Licenes_MAC[i].Trim().ToLower() == My_mac[j].Trim().ToLower())
                            {
                                matched_mac = true;
                                matched_mac_address = My_mac[j].Trim();
                                break;
                            }
                        }
                    }
                    if (!matched_mac)
                    {

                        error = true;
                        validation_result += "라이센스 인증되지 않은 컴퓨터입니다.\r\n";
                    }
                    else
                    {
                        validation_result += string.Format("라이센스 인증된 컴퓨터 입니다. {0}\r\n",matched_mac_address);
                    }

                    // Only the exact value "0" means time-limited; any other value, including an
                    // empty one, takes the perpetual branch.
                    if (unlimit_yn == "0")
                    {
                        // Both dates are parsed with the current culture; a parse failure throws
                        // FormatException, which the catch below turns into an error.
                        DateTime dt_today = Convert.ToDateTime(str_today);
                        DateTime dt_licenes = Convert.ToDateTime(expiry_date);
                        // Expiry on the same date as today still passes with 0 days left;
                        // TimeSpan.Days truncates, so an expiry 10 days after today reports 10.
                        if (dt_today > dt_licenes)
                        {
                            error = true;
                            validation_result += string.Format("라이센스 기한이 만료되었습니다.\r\n", dt_licenes.ToString("yyyy-MM-dd"), dt_today.ToString("yyyy-MM-dd"));
                        }
                        else
                        {

                            TimeSpan timeSpan = dt_licenes - dt_today;
                            int days = timeSpan.Days;
                            validation_result += string.Format("라이센스 기한이 {0}일 남았습니다.\r\n", days);
                        }

                    }
                    else
                    {
                        validation_result += string.Format("라이센스 영구인증 버전입니다..\r\n");
                    }
                }
                catch (Exception e)
                {
                    Console.WriteLine(e.Message);
                    error = true;
                    validation_result += e.Message + "\r\n";
                }
            }
            else
            {
                error = true;
                validation_result += "라이센스 코드가 없습니다.\r\n";
            }
            // Ends with a final verdict line, so the text always closes with one of the two result
            // lines.
            if (error)
            {
                validation_result += "라이센스 검증결과 : 사용불가.\r\n";
                res = false;
            }

            else
            {
                validation_result += "라이센스 검증결과 : 프로그램 사용가능함.\r\n";
                res = true;
            }
            return res;
        }
        /// <summary>
        /// A trial is checked only when the license check fails; validation_result then holds the
        /// license lines, then the trial lines, then a second verdict line.
        /// </summary>
        public static bool License_Trial_Validation(ref string validation_result, string license_code, string program_name, string my_mac, string str_today, int trial_limit_day)
        {
            bool res = false;
            res = License_Validation(ref validation_result, license_code, program_name, my_mac, str_today);


            if (!res)
            {
                string strInstallDay = Auth.GetInstallDay(program_name);

                if (strInstallDay == "")
                {
                    validation_result += string.Format("트라이얼 설치이력이 없습니다.\r\n", new object[0]);
                }
                else
                {
                    // Worked example: installed 3 days ago with a 30-day limit gives diffDay 3 and
                    // "27 days left". diffDay equal to the limit still passes with 0 left, and 31
                    // fails. Date parse errors here are not caught and reach the caller.
                    DateTime dtToday = Convert.ToDateTime(str_today);
                    DateTime dtInstallDay = Convert.ToDateTime(strInstallDay);
                    TimeSpan timeSpan = dtToday - dtInstallDay;
                    int diffDay = timeSpan.Days;
                    // A negative difference means the stored install day is later than today,
                    // which is rejected.
                    if (diffDay >= 0)
                    {
                        if (diffDay > trial_limit_day)
                        {
                            validation_result += string.Format("트라이얼 사용기간 {0}일이 만료되었습니다.\r\n", trial_limit_day);
                        }
                        else
                        {
                            res = true;
                            validation_result += string.Format("트라이얼 {0}일 남았습니다.\r\n", (trial_limit_day - diffDay));
                        }
                    }
                    else
                    {
                        validation_result += string.Format("트라이얼 설치일자가 미래입니다.\r\n", diffDay);
                    }
                }
            }

            if (res)
            {


                validation_result += "검증결과 : 프로그램 사용가능함.\r\n";
            }
            else
            {
                validation_result += "검증결과 : 사용불가.\r\n";
            }
            return res;

        }

        /// <summary>
        /// 트라이얼 검증
        /// </summary>
        public static bool Trial_Validation(ref string validation_result, string program_name, string str_today, int trial_limit_day)
        {
            // res starts false, so the block below always runs; the logic matches the trial part
            // of License_Trial_Validation, without a license check.
            bool res = false;

            if (!res)
            {
                string strInstallDay = Auth.GetInstallDay(program_name);

                if (strInstallDay == "")
                {
                    validation_result += string.Format("트라이얼 설치이력이 없습니다.\r\n", new object[0]);
                }
                else
                {
                    // Unparsable today or install-day text throws to the caller, since this method
                    // catches nothing.
                    DateTime dtToday = Convert.ToDateTime(str_today);
                    DateTime dtInstallDay = Convert.ToDateTime(strInstallDay);
                    TimeSpan timeSpan = dtToday - dtInstallDay;
                    int diffDay = timeSpan.Days;
                    if (diffDay >= 0)
                    {
                        if (diffDay > trial_limit_day)
                        {
                            validation_result += string.Format("트라이얼 사용기간 {0}일이 만료되었습니다.\r\n", trial_limit_day);
                        }
                        else
                        {
                            res = true;
                            validation_result += string.Format("트라이얼 {0}일 남았습니다.\r\n", (trial_limit_day - diffDay));
                        }
                    }
                    else
                    {
                        validation_result += string.Format("트라이얼 설치일자가 미래입니다.\r\n", diffDay);
                    }
                }
            }

            if (res)
            {


                validation_result += "검증결과 : 프로그램 사용가능함.\r\n";
            }
            else
            {
                validation_result += "검증결과 : 사용불가.\r\n";
            }
            return res;

        }
    }
}
