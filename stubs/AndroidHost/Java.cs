// Stand-in for Java.Lang and Java.IO (the Android OS's Java bindings): the base object, the exceptions the app
// catches or throws, and file streams.
using System.IO;

namespace Java.Lang
{
    public class Object
    {
    }

    public class Exception : System.Exception
    {
        public Exception(string message) : base(message)
        {
        }
    }

    public class IllegalStateException : Exception
    {
        public IllegalStateException(string message) : base(message)
        {
        }
    }
}

namespace Java.IO
{
    public class IOException : Java.Lang.Exception
    {
        public IOException(string message) : base(message)
        {
        }
    }

    public class File
    {
        public File(string pathname)
        {
            Path = pathname;
        }

        public string Path { get; }
    }

    public class FileDescriptor
    {
        internal FileDescriptor(Stream stream)
        {
            Stream = stream;
        }

        internal Stream Stream { get; }
    }

    /// <summary>
    /// An open file, which stays open while its descriptor is used.
    /// </summary>
    public class FileInputStream
    {
        public FileInputStream(File file)
        {
            FD = new FileDescriptor(new FileStream(file.Path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite));
        }

        public FileDescriptor FD { get; }

        public void Close() => FD.Stream.Dispose();
    }
}
