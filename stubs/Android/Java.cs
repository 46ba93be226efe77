// Stand-in for the Java binding types the app calls (Java.Lang.Object, Java.IO.File and
// FileOutputStream on the real file system, Java.Util.Locale.Default from the current culture).
using System.Globalization;

namespace Java.Lang
{
    /// <summary>The base of every bound Java object; Dispose releases nothing here.</summary>
    public class Object : IDisposable
    {
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
        }
    }

    /// <summary>A java.lang.String, as an awaited Gms task hands back a token.</summary>
    public sealed class String(string value) : Object
    {
        public override string ToString() => value;
    }
}

namespace Java.IO
{
    /// <summary>A path on the file system, with java.io.File's answers (false, never an exception).</summary>
    public class File : Java.Lang.Object
    {
        public File(string path) => AbsolutePath = Path.GetFullPath(path);

        public File(File parent, string child) : this(Path.Combine(parent.AbsolutePath, child))
        {
        }

        public string AbsolutePath { get; }

        public bool Exists() => System.IO.File.Exists(AbsolutePath) || Directory.Exists(AbsolutePath);

        /// <summary>Deletes a file or an empty folder.</summary>
        public bool Delete()
        {
            try
            {
                if (System.IO.File.Exists(AbsolutePath)) System.IO.File.Delete(AbsolutePath);
                else if (Directory.Exists(AbsolutePath)) Directory.Delete(AbsolutePath);
                else return false;
                return true;
            }
            catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
            {
                return false;
            }
        }

        /// <summary>Makes the folder when it is missing and its parent exists.</summary>
        public bool Mkdir()
        {
            if (Exists() || !Directory.Exists(Path.GetDirectoryName(AbsolutePath))) return false;
            Directory.CreateDirectory(AbsolutePath);
            return true;
        }

        public override string ToString() => AbsolutePath;
    }

    /// <summary>Writes a file from its start, as java.io.FileOutputStream does.</summary>
    public class FileOutputStream(File file) : FileStream(file.AbsolutePath, FileMode.Create);
}

namespace Java.Util
{
    /// <summary>The device's locale, written as Android writes it ("en_US").</summary>
    public sealed class Locale(string name) : Java.Lang.Object
    {
        public static Locale Default => new(CultureInfo.CurrentCulture.Name.Replace('-', '_'));

        public override string ToString() => name;
    }
}
