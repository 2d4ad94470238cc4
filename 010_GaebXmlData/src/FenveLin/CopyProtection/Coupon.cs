/*
 * Loads discount coupons from a semicolon-separated file and picks the one that applies today.
 * ReadCoupons reads the local file or, only if that file is absent, downloads the same format.
 * Each line goes through Coupon.ReadFromArray, which builds a Coupon and marks it Valid only when
 * both dates parse in German format. GetCurrent then filters the collected list by Valid and
 * today's date, so it returns nothing useful until ReadCoupons has run.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;

namespace FenveLin.CopyProtection
{
    public class Coupons
    {
        private readonly System.Collections.Generic.List<Coupon> _coupons;
        public Coupons()
        {
            _coupons = new System.Collections.Generic.List<Coupon>();
        }

        /// <summary>
        /// Ends with a separator, so Path.Combine below simply appends the file name.
        /// </summary>
        public static readonly string CommonAppDataPath = System.Environment.GetEnvironmentVariable("programdata") +
            Path.DirectorySeparatorChar +
            "wingaeb" +
            Path.DirectorySeparatorChar +
            "wingaeb xml" +
            Path.DirectorySeparatorChar;

        public static readonly string CouponFilePath = Path.Combine(CommonAppDataPath, "Promo.csv");

        public static readonly string CouponUrlString = "https://downloads.example/uploads/Download/Aktuelle_Version/Promo.csv";

        /// <summary>
        /// Appends to the existing list, so calling it twice duplicates entries. Returns true when
        /// any line produced a Coupon, including ones whose dates failed to parse and so are not
        /// Valid.
        /// </summary>
        public bool ReadCoupons()
        {
            var couponsFound = false;

            // A) CSV im CommonAppData-Ordner
            if (File.Exists(CouponFilePath))
            {
                using (var fs = new FileStream(CouponFilePath, FileMode.Open, FileAccess.Read, FileShare.Read))
                using (var sr = new StreamReader(fs))
                {
                    while (!sr.EndOfStream)
                    {
                        var line = sr.ReadLine();

                        // Lines without exactly three or four fields, such as blank lines, yield
                        // null and are skipped.
                        var coupon = Coupon.ReadFromArray(line.Split(';'));
                        if (coupon != null)
                        {
                            _coupons.Add(coupon);
                            couponsFound = true;
                        }
                    }
                }
            }
            else
            {
                // B) Fallback: CSV vom Webserver holen (Inhalt wird geparst, nicht auf Festplatte gespeichert)
                try
                {
                    using (var client = new WebClient())
                    {
                        var csvContent = client.DownloadString(CouponUrlString);
                        if (!string.IsNullOrEmpty(csvContent))
                        {
                            using (var sr = new StringReader(csvContent))
                            {
                                while (true)
                                {
                                    var line = sr.ReadLine();
                                    if (line == null)
                                        break; // Ende erreicht

                                    var coupon = Coupon.ReadFromArray(line.Split(';'));
                                    if (coupon != null)
                                    {
                                        _coupons.Add(coupon);
                                        couponsFound = true;
                                    }
                                }
                            }
                        }
                    }
                }
                catch
                {
                }
            }

            return couponsFound;
        }

        /// <summary>
        /// Returns the first match in file order, or null. Both bounds are inclusive: a coupon
        /// whose EndDate is today still qualifies.
        /// </summary>
        public Coupon GetCurrent()
        {
            return _coupons.FirstOrDefault(cp => cp.Valid &&
                                                 cp.StartDate <= DateTime.Today &&
                                                 cp.EndDate >= DateTime.Today);
        }
    }

    public class Coupon
    {
        private static readonly CultureInfo _cultureInfo = CultureInfo.GetCultureInfo("de-DE");

        private DateTime _startDate;
        private DateTime _endDate;

        public string StartDateString { get; set; }
        public string EndDateString { get; set; }
        public string Code { get; set; }
        public string Percentage { get; set; }

        /// <summary>
        /// Setting StartDate or EndDate directly updates neither the date strings nor Valid.
        /// </summary>
        public DateTime StartDate
        {
            get => _startDate;
            set => _startDate = value;
        }

        public DateTime EndDate
        {
            get => _endDate;
            set => _endDate = value;
        }

        public bool Valid { get; set; }

        public Coupon()
        {
            Valid = false;
        }

        /// <summary>
        /// Valid is true only if both date strings are non-blank and both parse.
        /// </summary>
        public Coupon(string startDate, string endDate, string code, string percentage)
        {
            StartDateString = startDate;
            EndDateString = endDate;
            Code = code;
            Percentage = percentage;
            if (!string.IsNullOrWhiteSpace(StartDateString) && !string.IsNullOrWhiteSpace(EndDateString))
            {
                Valid = ConvertDates();
            }
            else
            {
                Valid = false;
            }
        }

        private bool ConvertDates()
        {
            var allOk = true;

            // The non-short-circuiting &= runs both conversions, so EndDate is still parsed when
            // StartDate fails.
            allOk &= ConvertDate(StartDateString, out _startDate);
            allOk &= ConvertDate(EndDateString, out _endDate);

            return allOk;
        }


        /// <summary>
        /// Parses with the German culture (day.month.year order). On failure, TryParse leaves
        /// resultDateTime at DateTime.MinValue and returns false.
        /// </summary>
        private static bool ConvertDate(string input, out DateTime resultDateTime)
        {
            return DateTime.TryParse(input, _cultureInfo, DateTimeStyles.None, out resultDateTime);
        }

        /// <summary>
        /// A four-field line maps fields to start, end, code and percentage in that order. A
        /// three-field line such as "start;end;CODE" gets Percentage "20".
        /// </summary>
        public static Coupon ReadFromArray(string[] input)
        {
            Coupon coupon = null;
            if (input != null &&
                input.Length == 4)
            {
                coupon = new Coupon(input[0], input[1], input[2], input[3]);
            }
            else if (input != null &&
                    input.Length == 3)
            {
                // Neues Format ohne Prozentangabe!
                coupon = new Coupon(input[0], input[1], input[2], "20");
            }

            return coupon;
        }
    }
}
