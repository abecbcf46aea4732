/*
 * Builds the column of game toggle buttons at the right edge of RenderMain. An All/None pair sits
 * at the top, with one button per game below it, all sized from the widest possible label. Load
 * also sets Selected to true for every game, and AnyGameSelected scans that array. Load needs
 * RenderMain, the font and Data.Games to be ready.
 */
using Microsoft.Xna.Framework;

namespace SalesVizu
{
    public class Games
    {
        /// <summary>
        /// One flag per entry in Data.Games; it is null until Load runs, so AnyGameSelected throws
        /// before that.
        /// </summary>
        public static bool[] Selected ;
        public static bool AnyGameSelected { get { foreach(bool b in Selected) if(b) return true ; return false ; } }
        public static int Left = 0 ;

        public static void Load()
        {
            // Find some useful measurements
            string longest = "<00> ";   // Every label starts with its number
            // Builds the widest label: "<00> " followed by MaxGameNameLength X characters,
            // matching the "<NN> name" form of the real labels.
            for (int i = 0 ; i < Data.MaxGameNameLength ; i++)
                longest += "X" ;

            Point boundingBox = Utils.Vec2ToPoint(MelradexGame.Instance.Font.MeasureString(longest)) ;
            boundingBox.X *= 7 ;      // Make them wider than the longest string and allow enough space for the colored dot
            // Integer scaling to seven sixths of the measured width. Example: 300 pixels becomes
            // 350.
            boundingBox.X /= 6 ;

            int runningHeight = 15;

            // The All/None row sits flush with the right edge of the surface, 15 pixels from the
            // top.
            Rectangle toggleAll = new Rectangle(Game1.RenderMain.Width - boundingBox.X, runningHeight, boundingBox.X, boundingBox.Y) ;

            Left = toggleAll.Left ;

            // The button is centred a quarter width left of centre, and then its rect is set to
            // the left half; None below takes the right half.
            Button<string> temp = new Button<string>("All",  new Point(toggleAll.Center.X-toggleAll.Width/4, toggleAll.Center.Y), Buttons.PressOrRelease.Release, Buttons.Code.GamesAll) ;
                    temp.rect.X = toggleAll.X ;
                    temp.rect.Width = toggleAll.Width/2 ;
                    temp.State = Buttons.PressOrRelease.Press ;

            temp = new Button<string>("None", new Point(toggleAll.Center.X+toggleAll.Width/4, toggleAll.Center.Y), Buttons.PressOrRelease.Release, Buttons.Code.GamesNone) ;
                    temp.rect.X = toggleAll.X + toggleAll.Width/2 ;
                    temp.rect.Width = toggleAll.Width/2 ;
                    temp.State = Buttons.PressOrRelease.Press ;
                    
            // Two thirds of Buttons.Height; for example, a height of 30 gives 20.
            int vspacing = Buttons.Height * 2 / 3 ;  // Space between each game name

            Selected = new bool[Data.Games.Length] ;

            for (int i = 0 ; i < Data.Games.Length ; i++)
            {
                // Game i is centred at 15 + Buttons.Height + vspacing*i + vspacing/2; with a
                // height of 30 and a spacing of 20, game 2 lands at 95.
                temp = new Button<string>("<" + (i+1).ToString("00") + "> " + Data.Games[i].GameName, new Point(Left + boundingBox.X/2, runningHeight + Buttons.Height + (vspacing*i) + (vspacing/2)), 
                                        Buttons.PressOrRelease.Release, Buttons.GameCode(i)) ;
                temp.LabelColor = Colors.GameColor(i) ;
                temp.State = Buttons.PressOrRelease.Press;
                temp.rect.X = Left ;
                temp.rect.Width = boundingBox.X;
                temp.rect.Height = vspacing;
                
                // Every game starts selected.
                Selected[i] = true ;
            }
        }
    }
}
