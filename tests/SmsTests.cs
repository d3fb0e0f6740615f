using System;
using System.IO;
using System.Threading;
using Evvador.Gps;
using Evvador.Interfaces;
using Evvador.WindowsMobile;
using Xunit;

namespace Evvador.Tests
{
    [Collection("IoC")]
    public class SmsTests
    {
        private static string Folder(string name)
        {
            return Path.Combine(Environment.GetEnvironmentVariable("EVVADOR_PHONE"), name);
        }

        [Theory]
        [InlineData(true, "wherru?", true)]
        [InlineData(true, "where are you?", false)]
        [InlineData(false, "wherru?", false)]
        public void IncomingSmsWithThePassphraseIsAnsweredWithTheLocation(bool enabled, string text, bool answered)
        {
            Phone.UseTemporaryFolder();
            FakePublisher publisher = new FakePublisher();
            publisher.Config.SmsSettings.IsInterceptorEnabled = enabled;
            publisher.Config.SmsSettings.Passphrase = "wherru";
            Recorder logger = new Recorder();
            FakeGeocoder geocoder = new FakeGeocoder();
            geocoder.Result = new Coordinate(51.5, -0.125);
            LocationTests.WriteCell(234, 15, 120, 4001);
            LocationEngine engine = new LocationEngine(publisher, geocoder, logger, new GeoFrameworksGpsProvider());
            publisher.Publish(new GpsSettings());
            logger.WaitFor(delegate { return !engine.Location.IsNull; });
            SimpleDependencyResolver resolver = new SimpleDependencyResolver();
            resolver.Register<ILogger>(logger);
            resolver.Register<IConfigEventPublisher>(publisher);
            resolver.Register<ILocationEngine>(engine);
            IoC.Initialize(resolver);

            string number = "+1555" + Path.GetRandomFileName().Substring(0, 6);
            CellEventManager manager = new CellEventManager();
            manager.Initialize();
            File.WriteAllText(Path.Combine(Folder("inbox"), number + ".txt"), number + "\n" + text + "\n");
            logger.WaitFor(delegate { return File.Exists(Path.Combine(Path.Combine(Folder("inbox"), "read"), number + ".txt")); });

            string[] sent = Directory.GetFiles(Folder("outbox"), "*" + number + ".txt");
            Assert.Equal(answered ? 1 : 0, sent.Length);
            if (answered)
                Assert.Contains("51.5,-0.125", File.ReadAllText(sent[0]));

            manager.Dispose();
            engine.Dispose();
            string late = Path.Combine(Folder("inbox"), number + "-late.txt");
            File.WriteAllText(late, number + "\nwherru\n");
            Thread.Sleep(1000);
            Assert.True(File.Exists(late));
            File.Delete(late);
            Assert.Empty(logger.Errors);
        }

        [Fact]
        public void FileTemplateEngineWrapsTheBodySentThroughSimpleSendService()
        {
            string template = Path.GetTempFileName();
            File.WriteAllText(template, "<p><%Content%></p>");
            Capture sender = new Capture();
            new SimpleSendService(sender, new FileTemplateEngine(template)).Dispatch(new MessageInfo("51.5,-0.12", "bob"));
            Assert.Equal("<p>51.5,-0.12</p>", sender.Body);
            File.Delete(template);
        }

        private class Capture : ISender
        {
            public string Body;

            public void Send(IMessageInfo messageInfo)
            {
                Body = messageInfo.Body;
            }
        }
    }
}
