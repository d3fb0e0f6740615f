/*
 * Sends a message after running its body through a template engine; the one-argument constructor
 * uses NullTemplateEngine.Instance.
 */
using Evvador.Interfaces;
using Evvador.Nullables;

namespace Evvador
{
	public class SimpleSendService : ISendService
	{
        private ISender m_sender;
        private ITemplateEngine m_templateEngine;

        public SimpleSendService(ISender sender) : this(sender, NullTemplateEngine.Instance) {}

        public SimpleSendService(ISender sender, ITemplateEngine templateEngine)
        {
            m_sender = sender;
            m_templateEngine = templateEngine;
        }

        #region ISendService Members

        public void Dispatch(IMessageInfo messageInfo)
        {
            // The body is replaced on the caller's messageInfo object itself before Send, so the
            // caller sees the processed text afterwards.
            messageInfo.Body = m_templateEngine.Process(messageInfo.Body);
            m_sender.Send(messageInfo);
        }

        #endregion
    }
}
