using System;
using System.IO;
using Xunit;

// Every test works in the machine-wide settings folders the code itself uses, so none runs beside another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ClipShow.Tests
{
    /// <summary>Clears the settings folders of both add-ins before and after a test and gives it a scratch folder.</summary>
    public abstract class Sandbox : IDisposable
    {
        protected static readonly string CommonData = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
        protected readonly string Scratch = Path.Combine(Path.GetTempPath(), "clipshow-tests-" + Guid.NewGuid().ToString("N"));

        protected Sandbox()
        {
            Wipe(Path.Combine(CommonData, "clipShow Settings"));
            Wipe(Path.Combine(CommonData, "clipShowV2"));
            Directory.CreateDirectory(Scratch);
        }

        /// <summary>Pages start worker threads that may still create folders here, so a delete is tried again.</summary>
        protected static void Wipe(string dir)
        {
            for (int attempt = 0; Directory.Exists(dir); attempt++)
            {
                try
                {
                    Directory.Delete(dir, true);
                }
                catch (IOException) when (attempt < 20)
                {
                    System.Threading.Thread.Sleep(50);
                }
            }
        }

        protected string WriteFile(string relativePath, string text)
        {
            string path = Path.Combine(Scratch, relativePath);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text);
            return path;
        }

        public virtual void Dispose()
        {
            Wipe(Path.Combine(CommonData, "clipShow Settings"));
            Wipe(Path.Combine(CommonData, "clipShowV2"));
            Wipe(Scratch);
        }
    }
}
