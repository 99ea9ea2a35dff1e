/*
 * Adapts the DDE server base class to two events: OnTopicConnect decides whether a topic
 * connection is accepted, and OnRequestData supplies the text for request and advise calls.
 * GetData turns that text into ASCII bytes, appending a null terminator only to non-empty answers.
 * OnAdvise substitutes a placeholder text when the answer is empty. Both constructors call
 * Register right after the base constructor.
 */
using System;
using System.Text;
using tzDDE.Server;
using tzDDE.Proof;

namespace Vellanex.EvleLin.DDE.Server
{
    public class TZDdeServer : DdeServer
    {
        public event RequestData OnRequestData;

        public delegate void TopicConnect(string topico, ref Boolean Accept);
        public event TopicConnect OnTopicConnect;

        /// <summary>
        /// Handlers return the text for a topic and item; an empty string means no value.
        /// </summary>
        public delegate String RequestData(String topico, String item);
        
        protected string DoOnRequestData(String topico, String item)
        {
            if (OnRequestData != null)
            {
                return OnRequestData(topico, item);
            }
            else
            {
                // With no subscriber every request yields an empty string, which GetData turns
                // into a zero-length array.
                return "";
            }
        }
        
        protected void DoOnTopicConnect(String topico, ref Boolean Accept)
        {
            if (OnTopicConnect != null)
            {
                OnTopicConnect(topico, ref Accept);
            }
            else
            {
                // Without a subscriber every topic connection is refused.
                Accept = false;
            }
        }

        private Byte[] GetData(String topico, String item)
        {
            String Retorno = DoOnRequestData(topico, item);
            if (Retorno != "")
            {
                // Encoding.ASCII replaces characters outside ASCII with '?'.
                return Encoding.ASCII.GetBytes(Retorno + "\0"); // nós passamos a retornar o 0 por causa do erro de null terminated string
            }
            else
            {
                return Encoding.ASCII.GetBytes(Retorno);
            }
        }
        public TZDdeServer(string service) : base(service)
        {
            Register();
        }
        public TZDdeServer(string service, DdeContext context) : base(service, context)
        {
            Register();
        }

        protected override bool OnBeforeConnect(string topic)
        {
            // Starts as true so a handler that leaves Accept unchanged accepts the connection.
            Boolean accept = true;
            DoOnTopicConnect(topic, ref accept);
            return accept;
        }

        protected override byte[] OnAdvise(string topic, string item, int format)
        {
            Byte[] Data = GetData(topic, item);
            // devemos retornar algo por causa que o outro lado sempre espera algo
            if (Data.Length == 0)
            {
                return Encoding.ASCII.GetBytes("Sem Valor\0");
            }
            else
            {
                return Data;
            }
        }

        protected override RequestResult OnRequest(DdeConversation conversation, string item, int format)
        {
            return new RequestResult(GetData(conversation.Topic, item));
        }

        protected override bool OnStartAdvise(DdeConversation conversation, string item, int format)
        {
            // Advise links are accepted only for clipboard format 1; any other format is refused.
            return format == 1;
        }
    }
}
