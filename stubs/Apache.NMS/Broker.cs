// Stand-in for the Apache NMS client library (Apache.NMS), which is not served here: a small
// in-process topic broker, one per address (host:port) of this machine: a message sent to a topic
// reaches each consumer of that topic at the same address, at once and on the sender's thread.
// Another host has no broker here, so it refuses the connection.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;

namespace Apache.NMS
{
    /// <summary>
    /// Imitates the Apache NMS client with one static table from "host:port/topic" to that topic's
    /// consumers. Send copies the topic's consumer list under a lock and passes the message to each
    /// consumer's listener on the sender's thread. A consumer takes itself out of the table on
    /// Dispose.
    /// </summary>
    public delegate void MessageListener(IMessage message);

    public interface IMessage
    {
        IDictionary<string, object> Properties { get; }
    }

    public interface IBytesMessage : IMessage
    {
        byte[] Content { get; }
    }

    public interface IDestination
    {
    }

    public interface ITopic : IDestination
    {
    }

    public interface IMessageProducer : IDisposable
    {
        void Send(IMessage message);
    }

    public interface IMessageConsumer : IDisposable
    {
        event MessageListener Listener;
    }

    public interface ISession
    {
        ITopic GetTopic(string name);
        IMessageProducer CreateProducer(IDestination destination);
        IMessageConsumer CreateConsumer(IDestination destination);
        IBytesMessage CreateBytesMessage(byte[] body);
    }

    public interface IConnection : IDisposable
    {
        void Start();
        ISession CreateSession();
    }

    public class NMSException : Exception
    {
        public NMSException(string message) : base(message)
        {
        }
    }

    /// <summary>
    /// Connects to the broker at the URI's host and port; a client reaches only what listens at
    /// the address it connected to.
    /// </summary>
    public class ConnectionFactory
    {
        private static readonly Dictionary<string, List<Consumer>> topics = new Dictionary<string, List<Consumer>>();
        private readonly string address;

        public ConnectionFactory(string brokerUri)
        {
            Uri uri;
            if (!Uri.TryCreate(brokerUri, UriKind.Absolute, out uri) || uri.Host.Length == 0 || uri.Port <= 0)
            {
                throw new NMSException("Invalid broker URI: " + brokerUri);
            }
            address = uri.Authority;
        }

        public IConnection CreateConnection()
        {
            IPAddress[] hostAddresses;
            try
            {
                hostAddresses = Dns.GetHostAddresses(address.Substring(0, address.LastIndexOf(':')).Trim('[', ']'));
            }
            catch (SocketException)
            {
                hostAddresses = new IPAddress[0];
            }
            if (!Array.Exists(hostAddresses, IPAddress.IsLoopback))
            {
                throw new NMSException("Connection refused: " + address);
            }
            return new Connection { Address = address };
        }

        class Connection : IConnection, ISession
        {
            public string Address;

            /// <summary>
            /// Start has an empty body, so messages reach consumers whether or not it was called; a
            /// real NMS connection delivers nothing until it is started.
            /// </summary>
            public void Start()
            {
            }

            /// <summary>
            /// The connection serves as its own session here, where NMS makes a separate session
            /// object.
            /// </summary>
            public ISession CreateSession()
            {
                return this;
            }

            public ITopic GetTopic(string name)
            {
                return new Topic { Name = Address + "/" + name };
            }

            public IMessageProducer CreateProducer(IDestination destination)
            {
                return new Producer { Topic = ((Topic)destination).Name };
            }

            public IMessageConsumer CreateConsumer(IDestination destination)
            {
                Consumer consumer = new Consumer { Topic = ((Topic)destination).Name };
                lock (topics)
                {
                    List<Consumer> consumers;
                    if (!topics.TryGetValue(consumer.Topic, out consumers))
                    {
                        topics[consumer.Topic] = consumers = new List<Consumer>();
                    }
                    consumers.Add(consumer);
                }
                return consumer;
            }

            public IBytesMessage CreateBytesMessage(byte[] body)
            {
                return new Message { Content = body };
            }

            public void Dispose()
            {
            }
        }

        class Topic : ITopic
        {
            public string Name;
        }

        class Message : IBytesMessage
        {
            readonly Dictionary<string, object> properties = new Dictionary<string, object>();

            public IDictionary<string, object> Properties { get { return properties; } }
            public byte[] Content { get; set; }
        }

        class Producer : IMessageProducer
        {
            public string Topic;

            public void Send(IMessage message)
            {
                List<Consumer> consumers;
                lock (topics)
                {
                    if (!topics.TryGetValue(Topic, out consumers))
                    {
                        return;
                    }
                    consumers = new List<Consumer>(consumers);
                }
                foreach (Consumer consumer in consumers)
                {
                    consumer.Deliver(message);
                }
            }

            public void Dispose()
            {
            }
        }

        class Consumer : IMessageConsumer
        {
            public string Topic;

            public event MessageListener Listener;

            public void Deliver(IMessage message)
            {
                MessageListener listener = Listener;
                if (listener != null)
                {
                    listener(message);
                }
            }

            public void Dispose()
            {
                lock (topics)
                {
                    topics[Topic].Remove(this);
                }
            }
        }
    }
}
