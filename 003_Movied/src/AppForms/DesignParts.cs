/*
 * Reads the "Design" section of the settings at path through the Settings base and
 * GetOptions("Option"). It then clamps the numeric size and color fields into fixed ranges, so the
 * code that reads them gets values inside those limits. The boolean and Color fields are stored as
 * read, without checks.
 */
using System.Drawing;

    class DesignParts : Settings
    {
        public bool DebugMode, SetValues, SetColors, SetWidths, SetDegree, WriteView, ForFriend, ForPerson, ChamLight, ChamBlack, MaxWidths, 
            ForceBase, ForceDark, ForceView, ForcePane, ForceLeft, ForceBack, ForceItem, ForceGray, QuickView, QVToEdges;
        public int QVControl, QVToRight, BestView, MaxCover, MaxPhoto, ForPhoto, ForCover, SetColor1, SetColor2, SetColor3, DarkLists;
        public Color BaseColor, DarkColor, MenuBlack, MenuColor, ViewColor, PaneColor, LeftLight, LeftBlack, ItemLight, ItemBlack, LineLight, LineBlack, QViewBack;

        public DesignParts(string path)
            : base(path, "Design")
        {
            GetOptions("Option");

            // Keep the parts within the limits
            const int BestViewMin = 260, BestViewMax = 990, CoverMin = 250, CoverMax = 990, PhotoMin = 250, PhotoMax = 990,
                ForPhotoMin = 100, ForPhotoMax = 500, ForCoverMin = 100, ForCoverMax = 500,
                SetColor1Min = 10, SetColor1Max = 100, SetColor2Min = 10, SetColor2Max = 100, SetColor3Min = 10, SetColor3Max = 100, 
                DarkListsMin = 10, DarkListsMax = 100;
            // For example, BestView is kept within 260 to 990; each field below uses its own pair
            // of limits.
            AppSettingsBase.InMinMaxValue(ref this.BestView, BestViewMin, BestViewMax, false);
            AppSettingsBase.InMinMaxValue(ref this.MaxCover, CoverMin, CoverMax, false);
            AppSettingsBase.InMinMaxValue(ref this.MaxPhoto, PhotoMin, PhotoMax, false);
            AppSettingsBase.InMinMaxValue(ref this.ForPhoto, ForPhotoMin, ForPhotoMax, false);
            AppSettingsBase.InMinMaxValue(ref this.ForCover, ForCoverMin, ForCoverMax, false);
            AppSettingsBase.InMinMaxValue(ref this.SetColor1, SetColor1Min, SetColor1Max, false);
            AppSettingsBase.InMinMaxValue(ref this.SetColor2, SetColor2Min, SetColor2Max, false);
            AppSettingsBase.InMinMaxValue(ref this.SetColor3, SetColor3Min, SetColor3Max, false);
            AppSettingsBase.InMinMaxValue(ref this.DarkLists, DarkListsMin, DarkListsMax, false);
        }
    }
