/*
 * Reads a YAML file and maps it onto a new instance of T, matching keys with the camel-case
 * convention. If the path does not exist it throws FileNotFoundException before any parsing.
 */
using System.IO;
using YamlDotNet.Serialization;
using YamlDotNet.Serialization.NamingConventions;

namespace TelmeRo.Configuration
{
    public static class YamlDeserializer<T>
    {
        public static T DeserializeToClass(string yamlFilePath)
        {
            if (!File.Exists(yamlFilePath))
            {
                throw new FileNotFoundException("Unable to locate the YAML configuration file.");
            }
            var yaml = File.ReadAllText(yamlFilePath);

            // Keys must follow the same camel-case convention that YamlSerializer writes, so files
            // it produces can be read back here.
            var deserializer = new DeserializerBuilder()
                                     .WithNamingConvention(CamelCaseNamingConvention.Instance)
                                     .Build();

            return deserializer.Deserialize<T>(new StringReader(yaml));
        }
    }
}
