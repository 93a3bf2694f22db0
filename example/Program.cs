/*
 * Command-line front end that picks an Auth action from the first argument and the argument count.
 * It can print this machine's MAC, build a code from five fields, record today as a program's
 * install day, or check a code with a 30-day trial fallback. Exit code 0 means success, 1 means a
 * failed check, and 2 means usage.
 */
using System;

namespace DorsaLin.Example
{
    class Program
    {
        static int Main(string[] args)
        {
            string mode = args.Length > 0 ? args[0] : "";

            if (mode == "mac" && args.Length == 1)
            {
                Console.WriteLine(Auth.GetMAC());
                return 0;
            }
            else if (mode == "generate" && args.Length == 6)
            {
                Console.WriteLine(Auth.Generator(args[1], args[2], args[3], args[4], args[5]));
                return 0;
            }
            else if (mode == "install" && args.Length == 2)
            {
                Auth.SetInstallDay(args[1], DateTime.Today.ToString("yyyy-MM-dd"));
                return 0;
            }
            else if (mode == "check" && (args.Length == 2 || args.Length == 3))
            {
                // The code argument is optional, so a bare "check PROGRAM_NAME" passes an empty
                // code and leaves only the trial to succeed.
                string license_code = args.Length == 3 ? args[2] : "";
                string validation_result = "";

                // The parsed fields are printed before the verdict text that validation appends to
                // validation_result.
                Console.Write(Auth.LicenseParsing(license_code));
                // The check uses this machine's MAC, today's date as yyyy-MM-dd and a 30-day trial
                // length.
                bool res = Auth.License_Trial_Validation(ref validation_result, license_code, args[1], Auth.GetMAC(), DateTime.Today.ToString("yyyy-MM-dd"), 30);
                Console.Write(validation_result);
                return res ? 0 : 1;
            }

            Console.WriteLine("usage: Example mac | generate PROGRAM_NAME UNLIMIT_YN EXPIRY_DATE EMAIL MAC_ADDRESS | install PROGRAM_NAME | check PROGRAM_NAME [CODE]");
            return 2;
        }
    }
}
