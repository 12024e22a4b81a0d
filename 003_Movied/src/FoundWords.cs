using System;

/// <summary>
/// Up to 128 searched words with a count and the date each was last found.
/// </summary>
public class FoundWords: StuffList
{
 public string[] Words;  //*# words
 public uint[] Times;    //*# number of words inside
 public DateTime[] Dates;//*# date of last finding line with words

 public FoundWords () : base (128)
  {
   configVersion = 66;
   SetArrays();
  }

 public void AddToList (string word, uint times)
  {
   int was = Array.IndexOf (Words, word);

   // A repeated word is removed first, so it appears once, as the newest entry.
   if (was >= 0) RemoveFromList (was);
   Add (word, times, Common.ShortNow(false));
  }
}
