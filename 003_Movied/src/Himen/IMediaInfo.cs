/*
 * Contract for media readers that read info from a path or a binary stream and return values by
 * name.
 */
#region Using directives

using System.IO;

#endregion


    public interface IMediaInfo
    {
        bool ReadInfo(string path);
        bool ReadInfo(BinaryReader reader);

        bool IsKindOf(string path);

        bool IgnoreExt { set; }

        bool NewMediaSize { get; }

        string GetInfo(string name);
    }
