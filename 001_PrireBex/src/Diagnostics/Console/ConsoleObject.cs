using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using PrireBex.Game;
using PrireBex.Diagnostics.Console.Commands;

namespace PrireBex.Diagnostics.Console
{
    /// <summary>
    /// The class responsible for drawing the console and accepting commands
    /// </summary>
    public class ConsoleObject : SystemComponent
    {
        private bool IsVisible = false;                 //Is the console visible?
        private const int MaxLinesInMemory = 1000;      //How many lines of text should we save in memory?
        private const int MaxLinesOnScreen = 25;        //How many lines should we attempt to show on the screen?
        private const int ConsoleTextPadding = 50;      //How much space before we start writing text?
        private int LineOffset = 0;                     //A value of zero means we are rendering from the last line of text

        //What color should the background be?
        private Color BackgroundColor = new Color(new Vector4(0.0f, 0.0f, 0.0f, 0.5f)); 
        private Color FontColor = Color.LightGray;      //What color is the font

        private Rectangle ConsoleRectangle;
        private string[] StringSplitOperators = { Environment.NewLine };
        private SpriteFont SystemFont;                  //Our font we use to render things
        private Texture2D BackgroundTexture;            //A texture we are going to draw to add our background to
        private List<string> StringBuffer;              //A buffer to hold strings when we execute commands
        private Dictionary<string, ConsoleCommand> CommandLookup;   //List of registered commands
        private StringBuilder CommandInputText;         //The current string
        
        /// <summary>
        /// Create the console
        /// </summary>
        /// <param name="game"></param>
        /// <param name="font"></param>
        public ConsoleObject(IDreamscapeGame game, SpriteFont font)
            : base(game)
        {
            CommandLookup = new Dictionary<string, ConsoleCommand>();
            CommandInputText = new StringBuilder();
            SystemFont = font;

            //grab our background
            BackgroundTexture = game.ResourceManager.Load<Texture2D>(ResourcePool.Shared, "Textures\\Interface\\white_1px");
            ConsoleRectangle = new Rectangle(0, 0, game.GraphicsDevice.Viewport.Width,
                (font.LineSpacing * (MaxLinesOnScreen + 2) + (2 * ConsoleTextPadding)));

            //initialize our string buffer
            StringBuffer = new List<string>(MaxLinesInMemory);
            
            ConsoleFramework.OnTextPosted = new ConsoleFramework.OnTextPostedDelegate(OnTextPosted);

            #region Register Commands
            RegisterCommand(new PrireBex.Diagnostics.Console.Commands.ReflectCommand());
            RegisterCommand(new PrireBex.Diagnostics.Console.Commands.ExitCommand());
            RegisterCommand(new PrireBex.Diagnostics.Console.Commands.RandomCommand());
            RegisterCommand(new PrireBex.Diagnostics.Console.Commands.ToggleParticlesCommand());
            RegisterCommand(new PrireBex.Diagnostics.Console.Commands.TogglePhysicsCommand());
            #endregion
        }

        /// <summary>
        /// Add a command to our lookup table
        /// </summary>
        /// <param name="cmd"></param>
        public void RegisterCommand(ConsoleCommand cmd)
        {
            CommandLookup.Add(cmd.CommandString.ToUpper(), cmd);
            cmd.BindGame(ParentGame);
        }

        public void ToggleConsole()
        {
            IsVisible = !IsVisible;
        }
        
        /// <summary>
        /// Executes the command buffer's current contents and clears the buffer
        /// </summary>
        private void ExecuteCommand()
        {
            string str = CommandInputText.ToString().Trim();

            if (str.Length == 0) 
                return;
            CommandInputText.Remove(0, CommandInputText.Length);

            string[] vals = str.Split(' ');

            if (vals.Length == 0) 
                return;

            string cmd = vals[0].ToUpper().Trim();
            
            //Try to find the command in our lookup table
            if (CommandLookup.ContainsKey(cmd))
            {
                CommandLookup[cmd].Execute(vals);
            }
            else
                CommandLookup["REFLECT"].Execute(vals);
        }

        /// <summary>
        /// Adds a string to the string buffer, one entry per line
        /// </summary>
        /// <param name="text"></param>
        public void OnTextPosted(string text)
        {
            string[] lines = text.Split(StringSplitOperators, StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < lines.Length; i++)
                AddStringToBuffer(lines[i]);
        }

        /// <summary>
        /// Add a single line to the buffer
        /// </summary>
        /// <param name="s"></param>
        private void AddStringToBuffer(string s)
        {
            if (StringBuffer.Count == StringBuffer.Capacity)
                StringBuffer.RemoveAt(0);
            StringBuffer.Add(s);
        }

        /// <summary>
        /// Draws the console
        /// </summary>
        public override void Draw()
        {
            if (IsVisible)
            {
                ParentGame.SpriteBatch.Draw(this.BackgroundTexture, ConsoleRectangle, BackgroundColor);

                Vector2 initialPosition = new Vector2(ConsoleTextPadding);

                int startString = Math.Max(0, StringBuffer.Count - MaxLinesOnScreen + LineOffset);
                int endString = Math.Min(StringBuffer.Count, startString + MaxLinesOnScreen);
                for (int i =  startString; i < endString; i++)
                {
                    ParentGame.SpriteBatch.DrawString(
                        SystemFont,
                        StringBuffer[i],
                        initialPosition, FontColor);
                    initialPosition.Y += SystemFont.LineSpacing;
                }

                //Draw the last line
                initialPosition = new Vector2(ConsoleTextPadding, ConsoleRectangle.Bottom - ConsoleTextPadding - SystemFont.LineSpacing);

                ParentGame.SpriteBatch.DrawString(SystemFont, ">", initialPosition, Color.White);
                initialPosition.X += 10;

                ParentGame.SpriteBatch.DrawString(SystemFont, this.CommandInputText.ToString(), initialPosition, Color.White);
            }
        }

        /// <summary>
        /// Char conversion that attempts to map XNA Keys to chars
        /// </summary>
        /// <param name="key"></param>
        /// <param name="shiftPressed"></param>
        /// <returns></returns>
        public static char KeyToChar(Keys key, bool shiftPressed)
        {
            char returnValue = '~';
            int c = (int)key;
            if (c >= (int)Keys.A && c <= (int)Keys.Z)//for letter keys
            {
                if (shiftPressed)//determine if uppercase or lowercase
                    returnValue = key.ToString()[0];//uppercase A-Z
                else
                    returnValue = key.ToString().ToLower()[0];//lowercase a-z
            }
            else if ((c >= (int)Keys.D0 && c <= (int)Keys.D9) && !shiftPressed)//for number keys
            {
                returnValue = (char)(c - (int)Keys.D0 + (int)'0');//0-9 not shift pressed
            }
            else
            {
                if (shiftPressed)//if shift is pressed you get another char list...    !@#$%^&*()
                {
                    switch (key)
                    {
                        case Keys.D0:
                            returnValue = ')';
                            break;
                        case Keys.D1:
                            returnValue = '!';
                            break;
                        case Keys.D2:
                            returnValue = '@';
                            break;
                        case Keys.D3:
                            returnValue = '#';
                            break;
                        case Keys.D4:
                            returnValue = '$';
                            break;
                        case Keys.D5:
                            returnValue = '%';
                            break;
                        case Keys.D6:
                            returnValue = '^';
                            break;
                        case Keys.D7:
                            returnValue = '&';
                            break;
                        case Keys.D8:
                            returnValue = '*';
                            break;
                        case Keys.D9:
                            returnValue = '(';
                            break;
                    }
                }
                else
                {
                    switch (key)
                    {
                        case Keys.OemPeriod:
                            returnValue = '.';
                            break;
                        case Keys.OemQuestion:
                            returnValue = '/';
                            break;
                    }
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Process pressed keys
        /// </summary>
        /// <param name="isShiftPressed"></param>
        /// <param name="keys"></param>
        public void HandlePressedKeys(bool isShiftPressed, KeyboardState oldState, params Keys[] keys)
        {
            if (!IsVisible) return;

            Keys key;
            for (int i = 0; i < keys.Length; i++)
            {
                key = keys[i];

                //Condition to stop repeated ifdowns
                if (oldState.IsKeyDown(key))
                    continue;

                switch (key)
                {
                    case Keys.Enter:
                        ExecuteCommand();
                        break;
                    case Keys.Back:
                        if (CommandInputText.Length > 0) CommandInputText.Remove(CommandInputText.Length - 1, 1);
                        break;
                    case Keys.Space:
                        CommandInputText.Append(' ');
                        break;
                    case Keys.Up:
                        LineOffset = Math.Max(LineOffset - 1, -StringBuffer.Count);
                        break;
                    case Keys.Down:
                        LineOffset = Math.Min(LineOffset + 1, 0);
                        break;
                    case Keys.PageUp:
                        LineOffset = Math.Max(LineOffset - MaxLinesOnScreen, -StringBuffer.Count);
                        break;
                    case Keys.PageDown:
                        LineOffset = Math.Min(LineOffset + MaxLinesOnScreen, 0);
                        break;
                    default:
                        char c = KeyToChar(key, isShiftPressed);
                        if (c != '~') CommandInputText.Append(c);
                        break;
                }
            }
        }

        public override void Dispose()
        {
        }
    }
}
