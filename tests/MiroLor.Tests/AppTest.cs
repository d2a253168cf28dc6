/*
 * Base class for the UI tests. Its constructor gives each test a fresh preferences file, reloads
 * the sample data and builds a Phone. Tests drive the phone with text commands that return the
 * screen as text. Dispose fails the test if the UI recorded errors. Parallel runs are off because
 * every test reloads and writes the one shared database.
 */
using System;
using System.IO;
using System.Linq;
using MiroLor.Host;
using MySqlConnector;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MiroLor.Tests
{
    // Each test starts the app on the stand-in phone against MariaDB reloaded with the sample data
    // and the image server stand-in (.ci/servers starts both).
    public abstract class AppTest : IDisposable
    {
        protected static readonly string Root = FindRoot(AppContext.BaseDirectory);
        protected static readonly string Database = Environment.GetEnvironmentVariable("MIROLOR_DB") ?? Phone.LocalDatabase;
        protected readonly Phone Phone;

        static AppTest()
        {
            // This runs once, before any test, and only when the environment names no proxy, so
            // the host's HTTP requests go through the local proxy at this address.
            if (Environment.GetEnvironmentVariable("http_proxy") == null) Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:8089");
        }

        protected AppTest()
        {
            // Each test gets a new empty file, set before the Phone is built, so a login ID
            // remembered in an earlier test does not carry over.
            Environment.SetEnvironmentVariable("MIROLOR_PREFERENCES", Path.GetTempFileName());
            Execute(File.ReadAllText(Path.Combine(Root, "001_MiroLor/db/sample.sql")));
            Phone = new Phone(Database);
        }

        /// <summary>
        /// Walks up until a directory holds 001_MiroLor. TrimEnd is needed because the base
        /// directory ends in a slash, and GetDirectoryName of "/r/bin/" is "/r/bin", so without
        /// trimming the walk would never move up.
        /// </summary>
        static string FindRoot(string dir) => Directory.Exists(Path.Combine(dir, "001_MiroLor")) ? dir : FindRoot(Path.GetDirectoryName(dir.TrimEnd('/')));

        /// <summary>
        /// Runs the commands in order and returns only the screen after the last one; with no
        /// commands it returns an empty string.
        /// </summary>
        protected string Do(params string[] commands) => commands.Aggregate("", (_, c) => Phone.Do(c));

        protected string LogIn(string user = "홍길동", string pw = "1111")
        {
            Phone.Start();
            return Do("type Uid " + user, "type Upw " + pw, "click LoginBtn");
        }

        // Logged in, on the products of pallet 1 of the first order.
        protected string OpenPallet(int row = 0)
        {
            LogIn();
            return Do("select In_ListView 0", "select LV_Inpallet_Data " + row);
        }

        // A camera frame (binary PGM) showing the barcode.
        protected static string Frame(string barcode)
        {
            var matrix = new ZXing.MultiFormatWriter().encode(barcode, ZXing.BarcodeFormat.CODE_128, 400, 120);
            var pixels = new byte[matrix.Width * matrix.Height];
            for (var y = 0; y < matrix.Height; y++)
                for (var x = 0; x < matrix.Width; x++) pixels[y * matrix.Width + x] = matrix[x, y] ? (byte)0 : (byte)255;
            var file = Path.GetTempFileName();
            File.WriteAllBytes(file, System.Text.Encoding.ASCII.GetBytes($"P5\n{matrix.Width} {matrix.Height}\n255\n").Concat(pixels).ToArray());
            return file;
        }

        protected static void Execute(string sql)
        {
            using (var conn = new MySqlConnection(Database))
            {
                conn.Open();
                new MySqlCommand(sql, conn).ExecuteNonQuery();
            }
        }

        protected static string Query(string sql)
        {
            using (var conn = new MySqlConnection(Database))
            {
                conn.Open();
                // Convert.ToString turns a null result, such as one from a query with no rows,
                // into an empty string.
                return Convert.ToString(new MySqlCommand(sql, conn).ExecuteScalar());
            }
        }

        public void Dispose() => Assert.Empty(Phone.Ui.Errors);
    }
}
