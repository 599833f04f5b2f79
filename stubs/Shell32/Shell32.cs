// Plain stand-in for Windows' shell (Shell32, "Microsoft Shell Controls and Automation"), which
// this machine does not have: it finds the files, and there are no summary properties, so each
// extended property is null.
using System.IO;

namespace Shell32
{
    public interface Shell
    {
        Folder NameSpace(object directory);
    }

    public class ShellClass : Shell
    {
        public Folder NameSpace(object directory)
        {
            return Directory.Exists((string)directory) ? new Folder((string)directory) : null;
        }
    }

    public class Folder
    {
        private readonly string _directory;

        internal Folder(string directory)
        {
            _directory = directory;
        }

        public FolderItem ParseName(string name)
        {
            return File.Exists(Path.Combine(_directory, name)) ? new ShellFolderItem() : null;
        }
    }

    public interface FolderItem
    {
    }

    public interface FolderItem2 : FolderItem
    {
        object ExtendedProperty(string propertyName);
    }

    public class ShellFolderItem : FolderItem2
    {
        public object ExtendedProperty(string propertyName)
        {
            return null;
        }
    }
}
