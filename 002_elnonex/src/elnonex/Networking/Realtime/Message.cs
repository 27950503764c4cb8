/*
 * Parses a JSON string with JsonFx into a category, topic and payload, and wraps the result in a
 * Message that exposes them read-only.
 */
using System;
using Pathfinding.Serialization.JsonFx;

namespace ELNONEX.Networking.Realtime
{
    public class MessageSerializationData
    {
        public string category;
        public string topic;
        public System.Object payload;
    }

    public class Message
    {
        private MessageSerializationData m_data;

        /// <summary>
        /// Private, so FromString is the only shown way to build a Message. FromString never passes
        /// null data, which the properties rely on.
        /// </summary>
        private Message(MessageSerializationData data)
        {
            m_data = data;
        }

        public string Category
        {
            get
            {
                return m_data.category;
            }
        }

        public string Topic
        {
            get
            {
                return m_data.topic;
            }
        }

        public System.Object Payload
        {
            get 
            {
                return m_data.payload;
            }
        }

        public static Message FromString(string str)
        {
            MessageSerializationData data = JsonReader.Deserialize<MessageSerializationData>(str);
            if (data == null)
            {
                // When JsonFx yields null, the caller gets null instead of a Message with no data.
                return null;
            }

            return new Message(data);
        }
    }
}
