//*> Programs - list of programs
public class Programs: StuffList
{
 public string[] Names;  //*# names of buttons
 public string[] Paths;  //*# buttons will start of programs with this names
 public string[] Argms;  //*# program will start with this arguments
 public int[] Items;     //*# between programs, 0 - not, 1 - one of group, 2 - last of group
 public int[] Chars;     //*# && with MainView defines show/hide this program

 public Programs(): base (64)
  {
   configVersion = 16;

   SetArrays();
  }

 protected override bool Correct (bool load)
  {
   // Only the program paths are adjusted on load or save.
   Correct (Paths, load);
   return true;
  }

 //*> int Insert (int index, string name, string path, string argm, int item, int char) - add program
 public int Insert (int index, string name, string line, string args, int item, int open)
  {
   return Insert (index, new object[] {name, line, args, item, open});
  }
}
