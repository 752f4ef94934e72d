/*
 * Turns any object graph into YAML with camel-case keys, either written to a file or returned as a
 * string. Both methods use the same convention that YamlDeserializer reads.
 */
using System;
using System.IO;
using YamlDotNet.Serialization;
using YamlDotNet.Serialization.NamingConventions;

namespace TelmeRo.Configuration
{
    public static class YamlSerializer
    {
        public static void WriteYaml(object objectGraph, string yamlFilePath)
        {
            var serializer = new SerializerBuilder()
                                 .WithNamingConvention(CamelCaseNamingConvention.Instance)
                                 .Build();


            // File.CreateText overwrites an existing file. The using declaration disposes the
            // writer when the method returns, which flushes the YAML to disk.
            using var writer = File.CreateText(yamlFilePath);
            serializer.Serialize(writer, objectGraph);
        }

        public static string SerializeYaml(object objectGraph)
        {
            var serializer = new SerializerBuilder()
                                     .WithNamingConvention(CamelCaseNamingConvention.Instance)
                                     .Build();
            return serializer.Serialize(objectGraph);
        }
    }
}
