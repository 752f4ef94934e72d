/*
 * Two disposable helpers that tests open with using declarations. One records every message of one
 * type sent on the default WeakReferenceMessenger between its construction and Dispose. The other
 * snapshots the bytes of the given files and, on Dispose, writes them back or deletes them.
 */
using CommunityToolkit.Mvvm.Messaging;
using Xunit;

// The messenger, the Phidget22 stand-in's hub and the settings files are shared
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TelmeRo.Tests
{
    /// <summary>Collects the messages of one type sent on the default messenger while it lives.</summary>
    internal sealed class Received<TMessage> : IDisposable where TMessage : class
    {
        public List<TMessage> Messages { get; } = new();

        public Received()
        {
            // The handler reaches the list through the recipient argument. The messenger holds the
            // collector only weakly, so the using declaration's closing Dispose call is what keeps
            // it alive.
            WeakReferenceMessenger.Default.Register<Received<TMessage>, TMessage>(this, (recipient, message) => recipient.Messages.Add(message));
        }

        public void Dispose()
        {
            WeakReferenceMessenger.Default.UnregisterAll(this);
        }
    }

    /// <summary>Puts the program's settings files (calibration.yml, the remembered lists) back as they were.</summary>
    internal sealed class SavedSettingsFiles : IDisposable
    {
        // The program's own paths, built as CalibrationReaderWriter and UserParametersViewModel build them
        private static readonly string Folder = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\BisonCaseVolume\";
        public static readonly string CalibrationFile = Path.Combine(Folder, "calibration.yml");
        public static string ListFile(string fileName) => Folder + fileName;

        /// <summary>
        /// A null value marks a file that did not exist when the snapshot was taken.
        /// </summary>
        private readonly Dictionary<string, byte[]> _contents = new();

        public SavedSettingsFiles(params string[] paths)
        {
            foreach (var path in paths)
            {
                _contents[path] = File.Exists(path) ? File.ReadAllBytes(path) : null;
            }
        }

        public void Dispose()
        {
            foreach (var (path, content) in _contents)
            {
                if (content == null)
                {
                    // Removes a file the test created. File.Delete does not throw if the file is
                    // already gone.
                    File.Delete(path);
                }
                else
                {
                    File.WriteAllBytes(path, content);
                }
            }
        }
    }
}
