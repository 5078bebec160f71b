// Part of the phone stand-in: the program. It sets the phone up as an Android head does (platform
// services, idiom, system resources, the device's DependencyService implementations), starts the
// app on the main thread, then reads commands from standard input and prints the screen after each.
// Settings (environment variables): ZALMERO_STORAGE (the storage folder), ZALMERO_POSITION (the
// device's position, read by the Geolocator stand-in), ZALMERO_SERVER (the server's address, read by the app).
using System;
using System.Globalization;
using System.IO;
using System.Threading;
using AldeTor;
using AlvoTec;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace ZalmeRoPhone
{
    public static class Program
    {
        internal static volatile bool QuitRequested;

        public static int Main(string[] args)
        {
            Console.OutputEncoding = System.Text.Encoding.UTF8;
            return Run(Console.In, Console.Out);
        }

        /// <summary>
        /// Runs the phone with the given commands and screen (a test may host it in its own process,
        /// once per process: Xamarin.Forms keeps one application).
        /// </summary>
        public static int Run(TextReader input, TextWriter output)
        {
            // The phone's language: ZALMERO_LANGUAGE, US English when unset.
            string language = Environment.GetEnvironmentVariable("ZALMERO_LANGUAGE");
            var culture = new CultureInfo(string.IsNullOrWhiteSpace(language) ? "en-US" : language);
            CultureInfo.DefaultThreadCurrentCulture = culture;
            CultureInfo.DefaultThreadCurrentUICulture = culture;
            CultureInfo.CurrentCulture = culture;
            CultureInfo.CurrentUICulture = culture;
            MainThread.Start();
            try
            {
                MainThread.Invoke(StartApp);
            }
            catch (Exception e)
            {
                output.WriteLine("error: the app did not start: " + e.Message);
                output.Flush();
                Console.Error.WriteLine(e);
                return 1;
            }
            MainThread.WaitIdle();
            PrintScreen(output);

            string line;
            while (!QuitRequested && (line = input.ReadLine()) != null)
            {
                if (line.Trim() == "" || line.TrimStart().StartsWith("#"))
                {
                    continue;
                }
                output.WriteLine("> " + line.Trim());
                if (line.Trim().ToLowerInvariant() == "quit")
                {
                    break;
                }
                string error;
                try
                {
                    error = Commands.Run(line);
                }
                catch (Exception e)
                {
                    Screen.ReportError(e);
                    error = null;
                }
                if (error != null)
                {
                    output.WriteLine(error);
                }
                MainThread.WaitIdle();
                PrintScreen(output);
            }
            output.Flush();
            return 0;
        }

        static void PrintScreen(TextWriter output)
        {
            // A main thread blocked for long (a phone would say "not responding") still gets a screen.
            if (!MainThread.TryInvoke(Screen.Render, 40000, out string screen))
            {
                screen = "=== screen ===\n(the app is not responding: its main thread is busy)\n=== end ===";
            }
            output.WriteLine(screen);
            output.Flush();
        }

        /// <summary>What the Android head does before and when it loads the app.</summary>
        static void StartApp()
        {
            Device.PlatformServices = new PlatformServices();
            Device.Info = new PhoneDeviceInfo();
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.RegisterSingleton<ISystemResourcesProvider>(new SystemResourcesProvider());
            DependencyService.RegisterSingleton<IFormsSystemTools>(new FormsSystemToolsStandIn());
            DependencyService.RegisterSingleton<IStripeCardRegistration>(new StripeStandIn());
            Platform.Init();

            var app = new App();
            Platform.Attach(app);
            app.SendStart();
            Platform.Update();
        }
    }
}
