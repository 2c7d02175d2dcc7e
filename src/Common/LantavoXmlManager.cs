namespace De.Lantavo.Common {
    using System;
    using System.IO;
    using System.Runtime.Serialization;
    using System.Xml.Serialization;

    /// <summary>
    /// Reads and writes entities as XML.
    /// </summary>
    public static class LantavoXmlManager
    {
        #region Methods

        /// <summary>
        /// Writes an entity into a file with the <see cref="DataContractSerializer"/>.
        /// </summary>
        /// <typeparam name="T">The entity type.</typeparam>
        /// <param name="filePath">The file.</param>
        /// <param name="entity">The entity.</param>
        /// <param name="knownTypes">The known types.</param>
        public static void SerializeInto<T>(string filePath, T entity, params Type[] knownTypes)
        {
            var serializer = new DataContractSerializer(typeof(T), knownTypes);
            using (var stream = new FileStream(filePath, FileMode.Create, FileAccess.Write))
            {
                serializer.WriteObject(stream, entity);
            }
        }

        /// <summary>
        /// Reads an entity from a file with the <see cref="DataContractSerializer"/>.
        /// </summary>
        /// <typeparam name="T">The entity type.</typeparam>
        /// <param name="filePath">The file.</param>
        /// <param name="knownTypes">The known types.</param>
        /// <returns>The entity.</returns>
        /// <exception cref="SerializationException">The content is no such entity.</exception>
        public static T DeserializeFrom<T>(string filePath, params Type[] knownTypes)
        {
            var serializer = new DataContractSerializer(typeof(T), knownTypes);
            using (var stream = new FileStream(filePath, FileMode.Open, FileAccess.Read))
            {
                try
                {
                    return (T)serializer.ReadObject(stream);
                }
                catch (System.Xml.XmlException ex)
                {
                    throw new SerializationException(ex.Message, ex);
                }
            }
        }

        /// <summary>
        /// Reads an entity from a stream with an <see cref="XmlSerializer"/>.
        /// </summary>
        /// <typeparam name="T">The entity type.</typeparam>
        /// <param name="stream">The stream.</param>
        /// <param name="serializer">The serializer.</param>
        /// <returns>The entity.</returns>
        public static T XmlToEntity<T>(Stream stream, XmlSerializer serializer)
        {
            return (T)serializer.Deserialize(stream);
        }

        #endregion // Methods
    }
}
