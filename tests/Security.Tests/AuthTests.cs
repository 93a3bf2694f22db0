/*
 * xUnit tests of Auth covering four things: the round trip from Generator through Parsing and
 * LicenseParsing, licence checks against the listed MACs and the expiry date, trial checks counted
 * from a stored install day, and the licence-then-trial fallback. Each check is judged by its
 * boolean return and by the message text appended to the ref string, which ends with a verdict
 * line. Dates are fixed strings, so the results do not depend on the real clock.
 */
using System;
using System.Collections.Generic;
using Xunit;

namespace DorsaLin.Tests
{
    public class LicenseCodeTests
    {
        [Fact]
        public void Generator_code_comes_back_whole_from_Parsing_and_LicenseParsing()
        {
            string code = Auth.Generator("Security.Tests", "0", "2026-12-31", "user@example.com", "00AABBCCDDEE,0011223344FF");

            Dictionary<string, string> dic = Auth.Parsing(code);
            Assert.Equal("Security.Tests", dic["program_name"]);
            Assert.Equal("0", dic["unlimit_yn"]);
            Assert.Equal("2026-12-31", dic["expiry_date"]);
            Assert.Equal("user@example.com", dic["email"]);
            Assert.Equal("00AABBCCDDEE,0011223344FF", dic["mac_address"]);

            // LicenseParsing writes each field as key=value followed by CRLF, in the order
            // program_name, unlimit_yn, expiry_date, email, mac_address.
            Assert.Equal("program_name=Security.Tests\r\nunlimit_yn=0\r\nexpiry_date=2026-12-31\r\n"
                + "email=user@example.com\r\nmac_address=00AABBCCDDEE,0011223344FF\r\n", Auth.LicenseParsing(code));
        }

        [Fact]
        public void Code_that_is_not_Base64_gives_empty_fields()
        {
            Dictionary<string, string> dic = Auth.Parsing("not a licence code!");

            // A code that does not decode still yields all five keys, each with an empty value,
            // rather than a missing key.
            Assert.Equal(5, dic.Count);
            Assert.All(dic.Values, value => Assert.Equal("", value));
        }
    }

    public class LicenseValidationTests
    {
        const string today = "2026-06-15";

        [Fact]
        public void Code_made_for_this_computer_passes_with_the_days_left()
        {
            string my_mac = Auth.GetMAC();
            // GetMAC returns comma-separated addresses, each of which must be 12 uppercase hex
            // digits.
            Assert.All(my_mac.Split(','), mac => Assert.Matches("^[0-9A-F]{12}$", mac));
            string code = Auth.Generator("Security.Tests", "0", "2026-06-25", "user@example.com", my_mac);
            string result = "";

            Assert.True(Auth.License_Validation(ref result, code, "Security.Tests", my_mac, today));
            // From 2026-06-15 to 2026-06-25 is 10 days.
            Assert.Contains("10일 남았습니다", result);
            Assert.EndsWith("라이센스 검증결과 : 프로그램 사용가능함.\r\n", result);
        }

        /// <summary>
        /// Rows in order: a lowercase MAC still matches the uppercase listed one, an unlisted MAC
        /// is refused, an expiry one day before today is refused, and unlimit_yn "1" passes even
        /// though the expiry has passed.
        /// </summary>
        [Theory]
        [InlineData("0", "2026-06-25", "00aabbccddee", true, "10일 남았습니다")]
        [InlineData("0", "2026-06-25", "112233445566", false, "인증되지 않은 컴퓨터")]
        [InlineData("0", "2026-06-14", "00AABBCCDDEE", false, "만료")]
        [InlineData("1", "2026-06-14", "00AABBCCDDEE", true, "영구인증")]
        public void Licence_check_follows_mac_then_expiry(string unlimit_yn, string expiry_date, string my_mac, bool expected, string message)
        {
            string code = Auth.Generator("Security.Tests", unlimit_yn, expiry_date, "user@example.com", "00AABBCCDDEE,0011223344FF");
            string result = "";

            Assert.Equal(expected, Auth.License_Validation(ref result, code, "Security.Tests", my_mac, today));
            Assert.Contains(message, result);
            // The final line carries the verdict, either usable or refused.
            Assert.EndsWith(expected ? "프로그램 사용가능함.\r\n" : "사용불가.\r\n", result);
        }

        [Fact]
        public void Empty_code_is_refused()
        {
            string result = "";

            // An empty code is refused with its own message rather than being parsed.
            Assert.False(Auth.License_Validation(ref result, "", "Security.Tests", "00AABBCCDDEE", today));
            Assert.Contains("라이센스 코드가 없습니다", result);
            Assert.EndsWith("사용불가.\r\n", result);
        }
    }

    public class TrialTests
    {
        const string today = "2026-01-20";

        /// <summary>
        /// A fresh name per test keeps install days, which are stored by program name, from leaking
        /// between tests.
        /// </summary>
        static string NewProgramName()
        {
            return "Security.Tests." + Guid.NewGuid().ToString("N");
        }

        [Fact]
        public void Install_day_is_recorded_replaced_and_read_back()
        {
            string program_name = NewProgramName();
            // A name that has never been recorded reads back as an empty string.
            Assert.Equal("", Auth.GetInstallDay(program_name));

            Auth.SetInstallDay(program_name, "2026-01-05");
            Assert.Equal("2026-01-05", Auth.GetInstallDay(program_name));

            // Recording again replaces the earlier day instead of keeping the first one.
            Auth.SetInstallDay(program_name, "2026-01-07");
            Assert.Equal("2026-01-07", Auth.GetInstallDay(program_name));
        }

        /// <summary>
        /// With today 2026-01-20: 2026-01-05 is 15 days in, so 15 of the 30 days remain; 2025-12-20
        /// is 31 days in and has expired; 2026-01-21 is in the future; and null records no install
        /// day at all.
        /// </summary>
        [Theory]
        [InlineData("2026-01-05", true, "트라이얼 15일 남았습니다")]
        [InlineData("2025-12-20", false, "트라이얼 사용기간 30일이 만료되었습니다")]
        [InlineData("2026-01-21", false, "트라이얼 설치일자가 미래입니다")]
        [InlineData(null, false, "트라이얼 설치이력이 없습니다")]
        public void Trial_check_counts_days_from_the_install_day(string install_day, bool expected, string message)
        {
            string program_name = NewProgramName();
            if (install_day != null)
            {
                Auth.SetInstallDay(program_name, install_day);
            }
            string result = "";

            Assert.Equal(expected, Auth.Trial_Validation(ref result, program_name, today, 30));
            Assert.Contains(message, result);
            Assert.EndsWith(expected ? "검증결과 : 프로그램 사용가능함.\r\n" : "검증결과 : 사용불가.\r\n", result);
        }

        [Theory]
        [InlineData("2026-01-05", true)]
        [InlineData(null, false)]
        public void Refused_licence_falls_back_to_the_trial(string install_day, bool expected)
        {
            string program_name = NewProgramName();
            if (install_day != null)
            {
                Auth.SetInstallDay(program_name, install_day);
            }
            // The code lists only 112233445566 while the check passes 00AABBCCDDEE, so the licence
            // is refused and the outcome rests on the trial.
            string code = Auth.Generator(program_name, "0", "2026-12-31", "user@example.com", "112233445566");
            string result = "";

            Assert.Equal(expected, Auth.License_Trial_Validation(ref result, code, program_name, "00AABBCCDDEE", today, 30));
            // The refused licence verdict is still written before the trial's text.
            Assert.Contains("라이센스 검증결과 : 사용불가.", result);
            Assert.EndsWith(expected ? "검증결과 : 프로그램 사용가능함.\r\n" : "검증결과 : 사용불가.\r\n", result);
        }

        [Fact]
        public void Accepted_licence_passes_without_reading_the_trial()
        {
            string program_name = NewProgramName();
            // An unlimited code with a past expiry is accepted, and no install day is recorded, so
            // passing shows that the trial was never consulted.
            string code = Auth.Generator(program_name, "1", "2026-01-01", "user@example.com", "00AABBCCDDEE");
            string result = "";

            Assert.True(Auth.License_Trial_Validation(ref result, code, program_name, "00AABBCCDDEE", today, 30));
            Assert.DoesNotContain("트라이얼", result);
            Assert.EndsWith("검증결과 : 프로그램 사용가능함.\r\n", result);
        }
    }
}
