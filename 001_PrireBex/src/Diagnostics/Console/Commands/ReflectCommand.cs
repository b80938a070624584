/*
 * Implements the REFLECT console command, which walks a dotted member path by reflection, starting
 * at the active game module, and lists the public fields, properties and methods of the object it
 * reaches. Execute reads the flags and the path and resolves each segment as a public property or
 * field. It hands any segment containing other characters to HandleMethodString, whose result ends
 * the command. Reflect prints the listing through the engine Console, so the output follows the
 * console hook when one is attached.
 */
using System;
using System.Reflection;
using System.Text.RegularExpressions;
using PrireBex.Game;

namespace PrireBex.Diagnostics.Console.Commands
{
    class ReflectCommand : ConsoleCommand
    {
        public ReflectCommand()
        {
            // The command name is matched in two places: as the first argument, and as a path
            // segment that the walk skips.
            CommandString = "REFLECT";
        }

        /// <summary>"Reflect [/F /M /P] something" starts at the active game module,
        /// follows the dotted member path in the next string, reflects the result, and displays the information
        /// to the console.
        /// </summary>
        /// <param name="args">Parameters passed to the Console.</param>
        public override void Execute(params string[] args)
        {
            try
            {
                bool showFields  = false;
                bool showMethods = false;
                bool showProps   = false;

                string[] memberVars;

                // The path must come right after the command name, so flags go after it:
                // {"REFLECT", "Player.Health", "/P"} gives the path {"Player", "Health"}. With a
                // single argument, that argument is the path.
                if (args.Length == 1 ||
                    args[0].ToUpper() != CommandString)
                {
                    memberVars = args[0].Split('.');
                }
                else memberVars = args[1].Split('.');

                // Flags are matched anywhere in the arguments, ignoring case and surrounding
                // spaces.
                for (int i = 0; i < args.Length; i++)
                {
                    switch (args[i].ToUpper().Trim())
                    {
                        case "/F": showFields  = true; break;
                        case "/M": showMethods = true; break;
                        case "/P": showProps   = true; break;
                    }
                }

                // Giving no flag shows all three sections.
                if (!showFields && !showMethods && !showProps)
                {
                    showFields = showProps = showMethods = true;
                }

                // The walk starts here. If the path names nothing further, the module itself is
                // reflected under this display name.
                string lastName = "GameModule";
                object lastObject = this.Game.ActiveModule;

                for (int i = 0; i < memberVars.Length; i++)
                {
                    if (memberVars[i].ToUpper() == CommandString) continue;

                    // Any character other than a letter, digit or underscore marks a method call,
                    // such as "Reset()". The command stops here whether or not the call succeeds.
                    if (ContainsSpecialCharacter(memberVars[i]))
                    {
                        //This means that we have a method, and possibly params.
                        if (HandleMethodString(lastObject, memberVars[i])) return;
                        else
                        {
                            PrireBex.Console.WriteLine("Could not handle instructions: {0}", memberVars[i]);
                            return;
                        }
                    }

                    // A public property is tried first, then a public field. Both lookups match
                    // the name exactly, including case.
                    var tempProp = lastObject.GetType().GetProperty(memberVars[i]);
                    if (tempProp == null)
                    {
                        var tempField = lastObject.GetType().GetField(memberVars[i]);
                        if (tempField == null)
                        {
                            PrireBex.Console.WriteLine("Could not find reference to: {0}", memberVars[i]);
                            return;
                        }
                        // If the value is null, the next segment's GetType or the call to Reflect
                        // throws, and the catch below reports it.
                        lastObject = tempField.GetValue(lastObject);                      
                        lastName = memberVars[i];
                    }
                    else
                    {
                        lastObject = tempProp.GetValue(lastObject, null);
                        lastName = memberVars[i];
                    }
                        
                }

                Reflect(lastObject, lastName, showFields, showProps, showMethods);
            }
            catch
            {
                // Every exception ends here with one generic line, including ambiguous lookups and
                // failed invocations.
                PrireBex.Console.WriteLine("Error reflecting user input");
            }            
        }

        /// <summary>
        /// Determines if the specified string contains a character that is not alphanumeric,
        /// or an underscore.
        /// </summary>
        /// <param name="s">the text to use.</param>
        /// <returns>True if the specified string contains a character other than alphanumeric and underscore
        /// characters.</returns>
        private bool ContainsSpecialCharacter(string s)
        {
            foreach (char c in s)
            {
                // Char.IsLetterOrDigit accepts any Unicode letter or digit, not only ASCII.
                if (!Char.IsLetterOrDigit(c) && c != '_') return true;
            }
            return false;
        }

        /// <summary>
        /// Tries to handle the specified text as a method call on a given object.
        /// </summary>
        /// <param name="lastObject">the used/upper-memberVar to reflect on.</param>
        /// <param name="value">the name of the method and the params it recieves.</param>
        /// <returns>True if the text could be read as a method call.</returns>
        private bool HandleMethodString(object lastObject, string value)
        {
            // Matches a name followed by parentheses that may hold letters, digits, underscores
            // and dots but no commas. The match is not anchored, so text around it is ignored.
            Regex regex = new Regex(@"([a-zA-Z0-9_]+)(\([a-zA-Z0-9_\.]*\))");
            var match = regex.Match(value);

            if (!match.Success) return false;

            string methodName = match.Groups[1].Captures[0].Value;
            // Empty parentheses give an empty string, and Split still returns one empty element.
            // For "Reset()" paramSplit has length 1, not 0.
            string paramLine  = match.Groups[2].Captures[0].Value.Trim(new char[]{'(', ')'});
            string[] paramSplit = paramLine.Split(new char[]{','});

            // An overloaded name makes GetMethod throw AmbiguousMatchException, which Execute's
            // catch reports.
            MethodInfo tempMethod = lastObject.GetType().GetMethod(methodName);
            if (tempMethod == null)
            {
                PrireBex.Console.WriteLine("Could not find a method: {0}", methodName);
                // Returns true so that Execute does not print a second error after this one.
                return true;
            }

            var paramInfos = tempMethod.GetParameters();

            if (paramInfos.Length == 0)
            {
                // Any return value is discarded and nothing is printed.
                tempMethod.Invoke(lastObject, null);
                return true;
            }

            // For "SetHealth(50)" against a one-parameter method, the counts agree and the
            // exception below reaches Execute's catch, which prints "Error reflecting user input".
            if(paramInfos.Length != paramSplit.Length)
            {
                PrireBex.Console.WriteLine("Could not find method with same number of params");
                return true;
            }
            else throw new NotImplementedException("Need to implement handle for methods with parameters");
        }

        /// <summary>
        /// Reflects the specified object with the specified name. Which part of the reflection the user is interested in
        /// is set by the boolean parameters.
        /// </summary>
        /// <param name="o">the Object to reflect.</param>
        /// <param name="objName">the name to display to the user.</param>
        /// <param name="showFields">bool to show fields.</param>
        /// <param name="showProperties">bool to show properties.</param>
        /// <param name="showMethods">bool to show methods.</param>
        private void Reflect(object o, string objName, bool showFields, bool showProperties, bool showMethods)
        {
            // Each section lists only public members. GetMethods also returns inherited methods
            // and property accessors such as get_Name.
            Type t = o.GetType();

            PrireBex.Console.WriteLine("Reflecting Object \"{0}\": {1}", objName, o.ToString());
            PrireBex.Console.WriteLine();

            if (showFields)
            {
                FieldInfo[] fields = t.GetFields();
                if (fields.Length > 0) PrireBex.Console.WriteLine("-- FIELDS ---------------------------");
                for (int i = 0; i < fields.Length; i++)
                {
                    PrireBex.Console.WriteLine("  {0} (Type: {1})", fields[i].Name, fields[i].FieldType);
                }
                if (fields.Length > 0) PrireBex.Console.WriteLine();
            }

            if (showProperties)
            {
                var properties = t.GetProperties();
                if (properties.Length > 0) PrireBex.Console.WriteLine("-- PROPERTIES -----------------------");
                for (int i = 0; i < properties.Length; i++)
                {
                    PrireBex.Console.WriteLine("  {0} (Type: {1})", properties[i].Name, properties[i].PropertyType);
                }
                if (properties.Length > 0) PrireBex.Console.WriteLine();
            }

            if (showMethods)
            {
                var methods = t.GetMethods();
                if (methods.Length > 0) PrireBex.Console.WriteLine("-- METHODS --------------------------");
                for (int i = 0; i < methods.Length; i++)
                {
                    PrireBex.Console.WriteLine("  {0}", methods[i].Name);
                }
            }

            // Two blank lines separate this listing from later output.
            PrireBex.Console.WriteLine();
            PrireBex.Console.WriteLine();
        }
    }
}
