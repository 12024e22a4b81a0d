//*> DataSites - list of all sites
public class DataSites: StuffList
{
 public int[] UnIDs;     //*# if site don't get film in list, save unID, or 0 or -1
 public int[] Langs;     //*# saved code of last text-language of sites
 public int[] DFilm;     //*# saved char to find film page from list page of site
 public int[] DName;     //*# saved char to user name on this site (if there is user page)
 public int[] DFind;     //*# saved char to find film page by FilmID from site (if there is this findPath in pathinfo)
 public string[] Names;  //*# site names (like on buttons)
 public string[] Paths;  //*# paths to sites pages 'Optional:%1*%2@%3'
 public string[] Sites;  //*# sets of sites url start or file 'Optional:*alfa.com,*omega.org'
 public string[] Items;  //*# set of two strings, unc1*unс2*unс3*unс4*unс5, one string 'Optional:*language1*language2'

 public DataSites() : base(128)
  {
   // The version number identifies this layout of columns in the settings file.
   configVersion = 38;

   SetArrays();
  }
}
