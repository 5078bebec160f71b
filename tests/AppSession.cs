using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using ZalmeRoServer;

namespace ZalmeRo.Tests
{
    /// <summary>
    /// A server stand-in on a free loopback port with a fresh data folder, and a phone storage
    /// folder; Start runs the app on the phone stand-in, one process a start, driven line by line.
    /// </summary>
    public sealed class AppSession : IDisposable
    {
        public readonly ServerStandIn Server;
        public readonly string Storage;
        readonly string _root;
        readonly StringWriter _serverLog = new StringWriter();
        Process _phone;

        public AppSession(bool withServer = true)
        {
            _root = Path.Combine(Path.GetTempPath(), "zalmero-test-" + Guid.NewGuid().ToString("N"));
            Storage = Path.Combine(_root, "phone");
            Directory.CreateDirectory(Storage);
            Server = new ServerStandIn(ServerStandIn.FindFreePort(), Path.Combine(_root, "server"));
            Server.Output = TextWriter.Synchronized(_serverLog);
            if (withServer)
            {
                Server.Start();
            }
        }

        /// <summary>
        /// Keeps the customer as the phone's saved login, as the app writes it.
        /// </summary>
        public void SaveLogin(TelbeDex.GbCustomer customer)
        {
            using (var file = File.Create(Path.Combine(Storage, "zalmero_customer.txt")))
            {
                new System.Xml.Serialization.XmlSerializer(typeof(TelbeDex.GbCustomer)).Serialize(file, customer);
            }
        }

        /// <summary>
        /// A customer in the server's records with a property at each address (5000 sq ft yards),
        /// kept as the phone's saved login.
        /// </summary>
        public TelbeDex.GbCustomer SeedCustomer(string email, params string[] addresses)
        {
            var customer = new TelbeDex.GbCustomer { user_login = email, email = email, password_hash = "hash-" + email };
            foreach (string address in addresses)
            {
                customer.landPropertySafeAddressList.Add(SeedProperty(address).location.GetSafeAddress());
            }
            Server.Store.Save(Store.Customers, email, customer);
            SaveLogin(customer);
            return customer;
        }

        /// <summary>
        /// A property at "1207 Maple Street, Springfield, IL" and the like: Maple Street numbers
        /// 1201, 1207, 1213... lie 43 m apart.
        /// </summary>
        public TelbeDex.GbLandProperty SeedProperty(string address)
        {
            int number = int.Parse(address.Split(' ')[0]);
            var property = new TelbeDex.GbLandProperty();
            property.location.address_full = address;
            property.location.latitude = 39.781;
            property.location.longitude = -89.651 + (number - 1201) / 6 * 0.0005;
            property.location.radius_meters = 100;
            property.job_yard_size.value = 5000;
            Server.Store.Save(Store.Properties, property.location.GetSafeAddress(), property);
            return property;
        }

        public TelbeDex.GbJobStatus SeedJob(string customer, string address, TelbeDex.EnumJobServiceType type, TelbeDex.EnumJobStatusType status)
        {
            var job = new TelbeDex.GbJobStatus { job_unique_id = "job-" + Guid.NewGuid().ToString("N"), customer_id = customer, jobServiceType = type, job_current_status = status };
            job.landPropertySafeAddress = new Com.Fenretix.FenretixLocation { address_full = address }.GetSafeAddress();
            Server.Store.Save(Store.Jobs, job.job_unique_id, job);
            return job;
        }

        /// <summary>
        /// A card on file for the customer, as the payment processor's token would leave it.
        /// </summary>
        public void SeedCard(string customer)
        {
            var entry = new Com.Fenretix.CreditCardEntry { customer_id = customer, stripeCreditcardTokenId = "tok_test", creditCardNumberLast4Digits = "4242" };
            entry.creditCard.number = "********4242";
            entry.creditCard.expire_month = "08";
            entry.creditCard.expire_year = "2029";
            Server.Store.Save(Store.Cards, customer, entry);
        }

        public string ServerLog { get { return _serverLog.ToString(); } }

        /// <summary>
        /// Starts the app (on a phone in the given language, US English by default) and returns its first screen.
        /// </summary>
        public string Start(string language = null)
        {
            Quit();
            string dll = Path.Combine(AppContext.BaseDirectory.Replace(Path.Combine("tests", "bin"), Path.Combine("stubs", "Phone", "bin")), "ZalmeRoPhone.dll");
            var info = new ProcessStartInfo("dotnet", "\"" + dll + "\"")
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false,
                StandardOutputEncoding = Encoding.UTF8,
            };
            info.Environment["ZALMERO_STORAGE"] = Storage;
            info.Environment["ZALMERO_SERVER"] = Server.BaseUrl;
            info.Environment["ZALMERO_POSITION"] = "39.781,-89.651";
            info.Environment["ZALMERO_LANGUAGE"] = language ?? "";
            _phone = Process.Start(info);
            _phone.ErrorDataReceived += (s, e) => { };
            _phone.BeginErrorReadLine();
            return ReadScreen();
        }

        /// <summary>
        /// Sends each command and returns the screen after the last one.
        /// </summary>
        public string Do(params string[] commands)
        {
            string screen = "";
            foreach (string command in commands)
            {
                _phone.StandardInput.WriteLine(command);
                _phone.StandardInput.Flush();
                screen = ReadScreen();
            }
            return screen;
        }

        string ReadScreen()
        {
            var screen = new StringBuilder();
            string line;
            while ((line = _phone.StandardOutput.ReadLine()) != null)
            {
                screen.AppendLine(line);
                if (line == "=== end ===")
                {
                    return screen.ToString();
                }
            }
            throw new InvalidOperationException("The phone stand-in ended:\n" + screen);
        }

        /// <summary>
        /// The last one-time passcode the server mailed.
        /// </summary>
        public string LastPasscode()
        {
            MatchCollection mails = Regex.Matches(ServerLog, @"passcode is (\d+)");
            return mails[mails.Count - 1].Groups[1].Value;
        }

        public void Quit()
        {
            if (_phone == null)
            {
                return;
            }
            try
            {
                _phone.StandardInput.WriteLine("quit");
                _phone.StandardInput.Close();
                if (!_phone.WaitForExit(10000))
                {
                    _phone.Kill();
                }
            }
            catch (IOException)
            {
            }
            _phone.Dispose();
            _phone = null;
        }

        public void Dispose()
        {
            Quit();
            Server.Dispose();
            Directory.Delete(_root, true);
        }
    }
}
