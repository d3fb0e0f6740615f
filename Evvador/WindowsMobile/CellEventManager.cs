using System;
using System.Globalization;
using Evvador.Interfaces;

namespace Evvador.WindowsMobile
{
    /// <summary>
    /// Listens for incoming SMS. When the settings enable the interceptor and a message holds the
    /// passphrase, the sender is answered with the user's current location.
    /// </summary>
    public class CellEventManager : IDisposable
    {
        private Phone.SmsReceiver m_receiver;
        private IConfigEventPublisher m_configPublisher;
        private ILocationEngine m_locationEngine;
        private ILogger m_logger;

        public CellEventManager()
        {
        }

        public void Initialize()
        {
            m_configPublisher = IoC.Resolve<IConfigEventPublisher>();
            m_locationEngine = IoC.Resolve<ILocationEngine>();
            m_logger = IoC.Resolve<ILogger>();
            m_receiver = new Phone.SmsReceiver();
            m_receiver.MessageReceived += new EventHandler<Phone.SmsEventArgs>(MessageReceived);
            m_receiver.Start();
        }

        private void MessageReceived(object sender, Phone.SmsEventArgs e)
        {
            try
            {
                ISmsSettings settings = m_configPublisher.Config.SmsSettings;
                if (!settings.IsInterceptorEnabled || string.IsNullOrEmpty(settings.Passphrase) || e.Body.IndexOf(settings.Passphrase) < 0)
                    return;

                ILocation location = m_locationEngine.Location;
                if (location.IsNull)
                    return;

                string body = string.Format(CultureInfo.InvariantCulture, "My location: {0},{1} at {2:yyyy-MM-dd HH:mm}",
                    location.Coordinate.Latitude, location.Coordinate.Longitude, location.Date);
                new SimpleSendService(new SmsSender()).Dispatch(new MessageInfo(body, e.From));
            }
            catch (Exception ex)
            {
                m_logger.Log(ex);
            }
        }

        public void Dispose()
        {
            if (m_receiver != null)
                m_receiver.Dispose();
            m_receiver = null;
        }
    }

    /// <summary>
    /// Sends a message as an SMS to each of its recipients.
    /// </summary>
    public class SmsSender : ISender
    {
        public void Send(IMessageInfo messageInfo)
        {
            foreach (string recipient in messageInfo.Recipients)
            {
                Phone.Sms.Send(recipient, messageInfo.Body);
            }
        }
    }
}
