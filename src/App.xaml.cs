using MediatR;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Net.NetworkInformation;
using System.Windows;

namespace BriteNo
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// The mediator that the views send their requests through, built at startup.
        /// </summary>
        public static IMediator Mediator { get; private set; }

        private void App_Exit(object sender, ExitEventArgs e)
        {
            // Persists settings changed during the session, including the language chosen through
            // LanguageHelper.
            BriteNo.Properties.Settings.Default.Save();
        }

        private void App_Startup(object sender, StartupEventArgs e)
        {
            // Upgrade copies user settings kept by the previous version. Clearing the flag and
            // saving makes this run once per new version.
            if (BriteNo.Properties.Settings.Default.UpgradeRequired)
            {
                BriteNo.Properties.Settings.Default.Upgrade();
                BriteNo.Properties.Settings.Default.UpgradeRequired = false;
                BriteNo.Properties.Settings.Default.Save();
            }

            // Use json.net  to serialize .net core objects
            JsonConvert.DefaultSettings = () =>
            {
                // These settings apply to every JsonConvert call that passes no settings of its
                // own.
                var settings = new JsonSerializerSettings();
                settings.Converters = new List<JsonConverter>
                {
                    new IPAddressConverter(),
                    new PingReplyJsonConverter(typeof(PingReply))
                };
                return settings;
            };

            // Registers every request and notification handler of this assembly.
            Mediator = new ServiceCollection()
                .AddMediatR(cfg => cfg.RegisterServicesFromAssembly(typeof(App).Assembly))
                .BuildServiceProvider()
                .GetRequiredService<IMediator>();
        }
    }
}
