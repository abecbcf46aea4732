/*
 * Keeps every on-screen button in two static lists, one for text labels and one for texture
 * labels, and routes mouse input, drawing and state updates through them. Each Button adds itself
 * to a list when it is built, so a button is live as soon as it exists. A click that matches a
 * button's press-or-release setting calls Callback. Callback changes the shared game selection,
 * currency, graph or time state, recomputes every button's State through ComputeState, and asks
 * LoadSales to rebuild when something changed. Game buttons use codes offset by GameCodeStart, so
 * one Code type covers both fixed actions and per-game toggles.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace SalesVizu
{
    public class Buttons
    {
        public enum PressOrRelease { Press, Release }

        /// <summary>
        /// Filled only by the Button constructor, and nothing here removes an entry; every handler
        /// and DrawAll walks these lists.
        /// </summary>
        public static List<Button<String>> AllStringButtons = new List<Button<String>>();
        public static List<Button<Texture2D>> AllTextureButtons = new List<Button<Texture2D>>();

        const int GameCodeStart = 1000; // Used to offset game index into a unqiue code.

        public enum Code
        {
            CurrencyDollars,
            CurrencyEuros,
            CurrencyPounds,
            GraphValue,
            GraphSales,
            GraphSalesTrials,
            GamesAll,
            GamesNone,
            TimeAll,
            TimeFirst90Days,
            TimeLast90Days,
            TimeFirst30Days,
            TimeLast30Days,
            TimeFirst7Days,
            TimeLast7Days,
            TimeYear,
            TimeQuarter,
            TimeMonth,
            TimeWeek,
            TimeCustom,
            TimePeriodNext,
            TimePeriodPrevious,
            TimePeriodFirst,
            TimePeriodLast,
        }

        /// <summary>
        /// Maps a game index into the Code range above every named value: index 3 gives (Code)1003,
        /// which has no enum name but round-trips through GameIndexFromButtonCode.
        /// </summary>
        public static Code GameCode(Int32 gameIndex)
        {
            return (Code)(gameIndex + GameCodeStart);
        }

        /// <summary>
        /// Returns the game index for a code in [GameCodeStart, GameCodeStart + Data.Games.Length),
        /// else -1. With 5 games, 1004 gives 4, while 1005 and every named code (all below 1000)
        /// give -1.
        /// </summary>
        public static Int32 GameIndexFromButtonCode(Code buttonCode)
        {
            Int32 code = (Int32)buttonCode;

            if (code >= GameCodeStart && code < GameCodeStart + Data.Games.Length)
                return code - GameCodeStart;

            return -1;
        }

        /// <summary>
        /// The currency buttons are kept here so DrawAll can show or hide them each frame as
        /// exchange rates become known.
        /// </summary>
        static Button<String> ButtonDollars;
        static Button<String> ButtonEuro;
        static Button<String> ButtonPounds;

        /// <summary>
        /// Button backgrounds for the pressed and released looks; BGon's size sets every button's
        /// height and the source width that DrawBG slices.
        /// </summary>
        static Texture2D BGon;
        static Texture2D BGoff;

        /// <summary>
        /// Height and SourceWidth read BGon, so they and every Button constructor fail until Load
        /// has loaded it.
        /// </summary>
        public static Int32 ButtonDollarBottom { get { return ButtonDollars.rect.Bottom;} }
        public static Int32 Height { get { return BGon.Height; } }
        public static Int32 SourceWidth { get { return BGon.Width; } }

        public static Texture2D Texture(PressOrRelease State) { return (State == PressOrRelease.Press) ? BGon : BGoff; }

        /// <summary>
        /// Loads the backgrounds before creating any button, since the Button constructor sizes
        /// itself from Height. The graph-type buttons are kept only through AllStringButtons; the
        /// local B holds each one just long enough to set its rect.
        /// </summary>
        public static void Load()
        {
            BGon = MelradexGame.Instance.Content.Load<Texture2D>("buttonON");
            BGoff = MelradexGame.Instance.Content.Load<Texture2D>("buttonOFF");

            ButtonDollars = new Button<string>("$", new Point(50, GameCodeStart), PressOrRelease.Release, Code.CurrencyDollars);
            ButtonEuro = new Button<string>("€", new Point(100, GameCodeStart), PressOrRelease.Release, Code.CurrencyEuros);
            ButtonPounds = new Button<string>("£", new Point(150, GameCodeStart), PressOrRelease.Release, Code.CurrencyPounds);
            // Hiding negates X, which moves the button off the left edge and makes
            // Button.HandleInput skip it until DrawAll shows it again.
            ShowHideButton(ButtonDollars, false);
            ShowHideButton(ButtonEuro, false);
            ShowHideButton(ButtonPounds, false);

            var B = new Button<String>("Value", new Point(50, 690), PressOrRelease.Release, Code.GraphValue);
            // This replaces the constructor's centred rectangle, so the three graph buttons end up
            // stacked at x 15 in 150 by 40 slots at y 690, 730 and 770.
            B.rect = new Rectangle(15, 690, 150, 40);

            B = new Button<String>("Sales", new Point(B.rect.Right+10, 690), PressOrRelease.Release, Code.GraphSales);
            B.rect = new Rectangle(15, 730, 150, 40);

            B = new Button<String>("Sales & Trials", new Point(B.rect.Right+10, 690), PressOrRelease.Release, Code.GraphSalesTrials);
            B.rect = new Rectangle(15, 770, 150, 40);
        }

        /// <summary>
        /// Right-clicking a game button selects that game alone, then refreshes every button and
        /// rebuilds the data; right-clicks anywhere else do nothing.
        /// </summary>
        public static void HandleRightClick(Int32 X, Int32 Y)
        {
            // Input is ignored while a rebuild runs or before any data change has been recorded
            // (DataChangeFrame still negative).
            if (LoadSales.Rebuilding || Totals.DataChangeFrame < 0)
                return;
            foreach (Button<String> B in AllStringButtons)
            {
                var index = GameIndexFromButtonCode(B.code);
                if (index >= 0)
                {
                    if (B.rect.Contains(X, Y))
                    {
                        // With four games and game 2 clicked, Selected becomes false, false, true,
                        // false.
                        for (var i = 0; i < Data.Games.Length; ++i )
                            Games.Selected[i] = (i == index); // All but for the one clicked on
                        foreach (Button<String> Bs in AllStringButtons)
                        {
                            // Every button's state and every game label colour are recomputed, as
                            // Callback does, so deselected games get transparent labels.
                            Bs.State = ComputeState(Bs.code);
                            var gameIndex = GameIndexFromButtonCode(Bs.code);
                            if (gameIndex >= 0)
                                Bs.LabelColor = Games.Selected[gameIndex] ? Colors.GameColor(gameIndex) : Color.Transparent;
                        }
                        // The rebuild is unconditional here because the clicked game is left
                        // selected.
                        LoadSales.Rebuild();
                        // Returning stops the outer scan after the first game button that contains
                        // the point.
                        return;
                    }
                }
            }
        }

        public static void HandleInput(Int32 X, Int32 Y, PressOrRelease pressOrRelease)
        {
            // Same guard as HandleRightClick, so clicks during a rebuild are dropped rather than
            // queued.
            if (LoadSales.Rebuilding || Totals.DataChangeFrame < 0)
                return;
            // Each button tests the point itself, so overlapping buttons would each fire their own
            // callback.
            foreach (Button<String> B in AllStringButtons)
                B.HandleInput(X, Y, pressOrRelease);
            foreach (Button<Texture2D> B in AllTextureButtons)
                B.HandleInput(X, Y, pressOrRelease);
        }

        /// <summary>
        /// Draws each background and then its label centred on the rect. Texture labels pass half
        /// the label width and half the background height as the origin. Currency visibility is set
        /// after drawing, so a change appears from the next frame.
        /// </summary>
        public static void DrawAll()
        {
            foreach (Button<String> B in AllStringButtons)
            {
                B.DrawBG();
                MelradexGame.DrawStringOutlined(B.label, MelradexGame.Instance.Font, Utils.PointToVec2(B.rect.Center), B.LabelColor, 1.0f, 1);
            }

            foreach (Button<Texture2D> B in AllTextureButtons)
            {
                B.DrawBG();
                MelradexGame.Instance.SpriteBatch.Draw(B.label, Utils.PointToVec2(B.rect.Center), null, B.LabelColor, 0.0f,
                    new Vector2(B.Width / 2, Buttons.Height / 2), 1.0f, SpriteEffects.None, 0.0f);
            }

            // Dollars is shown only when at least one other rate exists, because otherwise there
            // is nothing to switch between; euro and pound each need their own rate above zero.
            ShowHideButton(ButtonDollars, Currency.DollarsToEUR > 0.0f || Currency.DollarsToGBP > 0.0f);
            ShowHideButton(ButtonEuro, Currency.DollarsToEUR > 0.0f);
            ShowHideButton(ButtonPounds, Currency.DollarsToGBP > 0.0f);
        }

        /// <summary>
        /// Toggles visibility by flipping the sign of rect.X when the wanted state differs from
        /// whether X is positive: X 50 asked to hide becomes -50, and -50 asked to show becomes 50.
        /// </summary>
        static void ShowHideButton(Button<String> button, Boolean visible)
        {
            var isHidden = button.rect.X > 0;
            if (visible != isHidden)
                button.rect.X *= -1;
        }

        /// <summary>
        /// Same sign-flip toggle for texture buttons.
        /// </summary>
        public static void ShowHideButton(Button<Texture2D> button, Boolean visible)
        {
            var isHidden = button.rect.X > 0;
            if (visible != isHidden)
                button.rect.X *= -1;
        }

        /// <summary>
        /// Applies the action for a clicked code and then resyncs every button's pressed state with
        /// global state, so a radio-style group shows only its active member pressed. needRedraw
        /// records whether the action changed anything that needs new data.
        /// </summary>
        public static void Callback(Code code)
        {
            Boolean? needRedraw = null;

            var gameIndex = GameIndexFromButtonCode(code);
            if (gameIndex >= 0)
            {
                needRedraw = true;
                // Game buttons toggle, so clicking a selected game deselects it.
                Games.Selected[gameIndex] = !Games.Selected[gameIndex];
            }
            else
            {
                switch (code)
                {
                    case Code.CurrencyDollars:
                        // Each radio case compares before assigning, so choosing the option that
                        // is already active causes no rebuild.
                        needRedraw = Currency.type != Currency.Type.Dollars;
                        Currency.type = Currency.Type.Dollars;
                        break;
                    case Code.CurrencyEuros:
                        needRedraw = Currency.type != Currency.Type.Euros;
                        Currency.type = Currency.Type.Euros;
                        break;
                    case Code.CurrencyPounds:
                        needRedraw = Currency.type != Currency.Type.Pounds;
                        Currency.type = Currency.Type.Pounds;
                        break;
                    case Code.GraphValue:
                        needRedraw = BigGraph.type != BigGraph.Type.ValueMSP;
                        BigGraph.type = BigGraph.Type.ValueMSP;
                        break;
                    case Code.GraphSales:
                        needRedraw = BigGraph.type != BigGraph.Type.Sales;
                        BigGraph.type = BigGraph.Type.Sales;
                        break;
                    case Code.GraphSalesTrials:
                        needRedraw = BigGraph.type != BigGraph.Type.SalesAndUnsoldTrials;
                        BigGraph.type = BigGraph.Type.SalesAndUnsoldTrials;
                        break;
                    case Code.GamesNone:
                        // Clearing the selection never asks for a rebuild; the AnyGameSelected
                        // test below would block one anyway.
                        needRedraw = false;
                        for (var i=0;i<Data.Games.Length;++i)
                            Games.Selected[i] = false;
                        break;
                    case Code.GamesAll:
                        // A rebuild is asked for only when at least one game was actually
                        // unselected before.
                        needRedraw = false;
                        for (var i=0;i<Data.Games.Length;++i)
                            if (!Games.Selected[i])
                            {
                                needRedraw = true;
                                Games.Selected[i] = true;
                            }
                        break;
                    case Code.TimeAll:
                    case Code.TimeFirst90Days:
                    case Code.TimeLast90Days:
                    case Code.TimeFirst30Days:
                    case Code.TimeLast30Days:
                    case Code.TimeFirst7Days:
                    case Code.TimeLast7Days:
                    case Code.TimeYear:
                    case Code.TimeQuarter:
                    case Code.TimeMonth:
                    case Code.TimeWeek:
                    case Code.TimeCustom:
                        // TimeScale reports whether the range actually changed.
                        needRedraw = TimeScale.ChangeTo(code);
                        break;
                    case Code.TimePeriodNext:
                    case Code.TimePeriodPrevious:
                    case Code.TimePeriodFirst:
                    case Code.TimePeriodLast:
                        needRedraw = TimeScale.ChangePeriod(code);
                        break;
                }
            }

            foreach (Button<String> B in AllStringButtons)
            {
                B.State = ComputeState(B.code);
                var gameIndex2 = GameIndexFromButtonCode(B.code);
                if (gameIndex2 >= 0)
                    B.LabelColor = Games.Selected[gameIndex2] ? Colors.GameColor(gameIndex2) : Color.Transparent;
            }
            
            foreach (Button<Texture2D> B in AllTextureButtons)
                B.State = ComputeState(B.code);
            
            // A change made while no game is selected leaves the old data in place until a game is
            // picked again.
            if (needRedraw.Value && Games.AnyGameSelected)
                LoadSales.Rebuild(); // Mark the data as "needs refresh".
        }

        /// <summary>
        /// Derives a button's pressed look from global state alone, with no side effects. GamesAll,
        /// GamesNone and the period arrows are action buttons and always draw pressed. Any code not
        /// listed, such as a game code at or past Data.Games.Length, throws
        /// NotImplementedException.
        /// </summary>
        public static PressOrRelease ComputeState(Code code)
        {
            var gameIndex = GameIndexFromButtonCode(code);
            if (gameIndex >= 0)
                return Games.Selected[gameIndex] ? PressOrRelease.Press : PressOrRelease.Release;
            switch (code)
            {
                case Code.CurrencyDollars: return (Currency.type == Currency.Type.Dollars) ? PressOrRelease.Press : PressOrRelease.Release;
                case Code.CurrencyEuros: return (Currency.type == Currency.Type.Euros) ? PressOrRelease.Press : PressOrRelease.Release;
                case Code.CurrencyPounds: return (Currency.type == Currency.Type.Pounds) ? PressOrRelease.Press : PressOrRelease.Release;
                case Code.GraphValue: return (BigGraph.type == BigGraph.Type.ValueMSP) ? PressOrRelease.Press : PressOrRelease.Release;
                case Code.GraphSales: return (BigGraph.type == BigGraph.Type.Sales) ? PressOrRelease.Press : PressOrRelease.Release;
                case Code.GraphSalesTrials: return (BigGraph.type == BigGraph.Type.SalesAndUnsoldTrials) ? PressOrRelease.Press : PressOrRelease.Release;
                case Code.GamesAll:
                case Code.GamesNone: return PressOrRelease.Press;
                case Code.TimeAll:
                case Code.TimeFirst90Days:
                case Code.TimeLast90Days:
                case Code.TimeFirst30Days:
                case Code.TimeLast30Days:
                case Code.TimeFirst7Days:
                case Code.TimeLast7Days:
                case Code.TimeYear:
                case Code.TimeQuarter:
                case Code.TimeMonth:
                case Code.TimeWeek:
                case Code.TimeCustom:
                    // Pressed when the current time scale is the one this button selects.
                    return (TimeScale.type == TimeScale.ButtonCodeToType(code)) ? PressOrRelease.Press : PressOrRelease.Release;
                case Code.TimePeriodNext:
                case Code.TimePeriodPrevious:
                case Code.TimePeriodFirst:
                case Code.TimePeriodLast:
                    return PressOrRelease.Press;
            }
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// One clickable area with a text or texture label; Width and the constructor handle only
    /// String and Texture2D.
    /// </summary>
    public class Button<T>
    {
        public readonly T label; // Could be a String or Texture2D
        /// <summary>
        /// A negative rect.X marks the button hidden (see Buttons.ShowHideButton); rect is a public
        /// struct field, so callers change it in place.
        /// </summary>
        public Rectangle rect;
        public Buttons.PressOrRelease State;
        public readonly Buttons.Code code;
        /// <summary>
        /// Which mouse event fires this button; every button created in Buttons.Load uses Release.
        /// </summary>
        readonly Buttons.PressOrRelease pressOrRelease;
        public Int32 Width
        {
            get
            {
                // Text width is the measured label plus 20 pixels of padding, and it is measured
                // again on each read.
                if (typeof(T) == typeof(String))
                    return (Int32)MelradexGame.Instance.Font.MeasureString(label as String).X + 20;
                if (typeof(T) == typeof(Texture2D))
                    return (label as Texture2D).Width;
                throw new NotImplementedException();
            }
        }
        public Color LabelColor = Color.White;

        /// <summary>
        /// Centres the rect on centerPos: a 60-wide label at (100, 690) with a 40-high background
        /// gives Rectangle(70, 670, 60, 40). Adding itself to the matching list makes the button
        /// drawn and clickable without further setup.
        /// </summary>
        public Button(T label, Point centerPos, Buttons.PressOrRelease pressOrRelease, Buttons.Code code)
        {
            this.label = label;
            this.rect = new Rectangle(centerPos.X-Width/2, centerPos.Y-Buttons.Height/2, Width, Buttons.Height);
            this.pressOrRelease = pressOrRelease;
            this.code = code;
            if (typeof(T) == typeof(String))
                Buttons.AllStringButtons.Add(this as Button<String>);
            else if (typeof(T) == typeof(Texture2D))
                Buttons.AllTextureButtons.Add(this as Button<Texture2D>);
            else
                throw new NotImplementedException();
            // The initial State comes from current global state, so a button created after a
            // selection change still draws correctly.
            this.State = Buttons.ComputeState(code);
        }

        public void HandleInput(Int32 X, Int32 Y, Buttons.PressOrRelease pressOrRelease)
        {
            // A hidden button cannot fire even when its shifted rect still contains the point.
            if (rect.X >= 0 && rect.Contains(X, Y) && pressOrRelease == this.pressOrRelease)
                Buttons.Callback(code);
        }

        /// <summary>
        /// Draws the background in three slices, so the 2-pixel edges keep their size while the
        /// middle stretches. With a 100-wide rect and a 64-wide source, the edges copy source
        /// columns 0-1 and 62-63, and the middle stretches 60 source columns to 96 pixels.
        /// </summary>
        public void DrawBG()
        {
            const Int32 Edge = 2;
            var tex = Buttons.Texture(State);
            MelradexGame.Instance.SpriteBatch.Draw(tex, new Rectangle(rect.X, rect.Y, Edge, rect.Height),
                new Rectangle(0, 0, Edge, Buttons.Height), Color.White);
            MelradexGame.Instance.SpriteBatch.Draw(tex, new Rectangle(rect.X + Edge, rect.Y, rect.Width - Edge*2, rect.Height),
                new Rectangle(Edge, 0, Buttons.SourceWidth - Edge*2, Buttons.Height), Color.White);
            MelradexGame.Instance.SpriteBatch.Draw(tex, new Rectangle(rect.Right - Edge, rect.Y, Edge, rect.Height),
                new Rectangle(Buttons.SourceWidth - Edge, 0, Edge, Buttons.Height), Color.White);
        }
    }
}
