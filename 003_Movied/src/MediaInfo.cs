/*
 * Picks, for a file, the first registered reader (AVI, then MKV, then DVD) whose IsKindOf accepts
 * the path and whose ReadInfo succeeds, and forwards later queries to it. The readers are static
 * instances shared by every MediaInfo.
 */
using System.IO;
using System.Collections;

public struct MediaInfo
{
	private IMediaInfo mediaInfo;
	private static ArrayList listMedia;

	static MediaInfo()
	{
		listMedia = new ArrayList();
		listMedia.Add(new AviMediaInfo());
		listMedia.Add(new MkvMediaInfo());
		listMedia.Add(new DvdMediaInfo());
	}

	public static bool IgnoreExt
	{
		set
		{
			IEnumerator enumerator = listMedia.GetEnumerator();
			while(enumerator.MoveNext())
				((IMediaInfo)enumerator.Current).IgnoreExt = value;
		}
	}

	public bool ReadInfo(string path)
	{
		if(!File.Exists(path)) return false;
		IEnumerator enumerator = listMedia.GetEnumerator();
		while(enumerator.MoveNext())
		{
			IMediaInfo info = (IMediaInfo)enumerator.Current;
			
			if(info.IsKindOf(path) && info.ReadInfo(path))
			{
				mediaInfo = info;
				return true;
			}
		}
		return false;
	}
    public bool NewMediaSize
    {
        // Valid only after ReadInfo returned true, since mediaInfo is null until then.
        get {  return mediaInfo.NewMediaSize; }
    }
    public string GetInfo(string name)
	{
		return mediaInfo.GetInfo(name);
	}
}
