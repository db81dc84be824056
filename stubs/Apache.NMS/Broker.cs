// Stand-in for the Apache NMS client library (Apache.NMS), which is not served here: a small
// in-process topic broker. Every connection made in the process shares one broker, so a message
// sent to a topic reaches each consumer of that topic.
using System;
using System.Collections.Generic;

namespace Apache.NMS
{
    public delegate void MessageListener(IMessage message);

    public interface IMessage
    {
        IDictionary<string, object> Properties { get; }
        TimeSpan NMSTimeToLive { get; set; }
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
        string TopicName { get; }
    }

    public interface IMessageProducer : IDisposable
    {
        void Send(IMessage message);
    }

    public interface IMessageConsumer : IDisposable
    {
        event MessageListener Listener;
    }

    public interface ISession : IDisposable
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

    public interface IConnectionFactory
    {
        IConnection CreateConnection();
    }

    public class NMSException : Exception
    {
        public NMSException(string message) : base(message)
        {
        }
    }

    /// <summary>
    /// The broker that every connection of the process shares; a connection URI names where a
    /// real broker would be, and only its form is checked.
    /// </summary>
    public class ConnectionFactory : IConnectionFactory
    {
        private static readonly Dictionary<string, List<Consumer>> topics = new Dictionary<string, List<Consumer>>();

        public ConnectionFactory(string brokerUri)
        {
            Uri uri;
            if (!Uri.TryCreate(brokerUri, UriKind.Absolute, out uri))
            {
                throw new NMSException("Invalid broker URI: " + brokerUri);
            }
            BrokerUri = uri;
        }

        public Uri BrokerUri { get; private set; }

        public IConnection CreateConnection()
        {
            return new Connection();
        }

        static void deliver(string topic, IMessage message)
        {
            List<Consumer> consumers;
            lock (topics)
            {
                if (!topics.TryGetValue(topic, out consumers))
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

        class Connection : IConnection
        {
            public void Start()
            {
            }

            public ISession CreateSession()
            {
                return new Session();
            }

            public void Dispose()
            {
            }
        }

        class Topic : ITopic
        {
            public string TopicName { get; set; }
        }

        class Message : IBytesMessage
        {
            readonly Dictionary<string, object> properties = new Dictionary<string, object>();

            public IDictionary<string, object> Properties { get { return properties; } }
            public TimeSpan NMSTimeToLive { get; set; }
            public byte[] Content { get; set; }
        }

        class Producer : IMessageProducer
        {
            public string Topic;

            public void Send(IMessage message)
            {
                deliver(Topic, message);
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

        class Session : ISession
        {
            public ITopic GetTopic(string name)
            {
                return new Topic { TopicName = name };
            }

            public IMessageProducer CreateProducer(IDestination destination)
            {
                return new Producer { Topic = ((ITopic)destination).TopicName };
            }

            public IMessageConsumer CreateConsumer(IDestination destination)
            {
                Consumer consumer = new Consumer { Topic = ((ITopic)destination).TopicName };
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
    }
}
