/*
 * Holds global game settings and lazily reads and caches the application's assembly version,
 * exposing it both as a Version and as text.
 */
using System;
using System.Reflection;

namespace PrireBex.Settings
{
    public static class Environment
    {
        #region Member Variables

        private static Version m_game_version = null;
        private static string m_game_version_string = String.Empty;

        #endregion

        #region Static Properties

        public static string GameName;
        public static bool IsEditor;

        //Post: Returns the current version of the application.
        public static Version GameVersion
        {
            get
            {
                if (m_game_version == null)
                {
                    // GetCallingAssembly gives the assembly of the code that called this getter,
                    // and the first caller's version is cached for all later reads.
                    Assembly assembly = Assembly.GetCallingAssembly();
                    m_game_version = assembly.GetName().Version;
                }

                return m_game_version;
            }
        }

        //Post: Returns the current version of the application as a string.
        public static string GameVersionString
        {
            get
            {
                if (m_game_version == null)
                {
                    Assembly assembly = Assembly.GetCallingAssembly();
                    m_game_version = assembly.GetName().Version;
                }

                if (String.IsNullOrEmpty(m_game_version_string))
                {
                    m_game_version_string = String.Format("v{0}", m_game_version);
                }

                return m_game_version_string;
            }
        }

        #endregion
    }
}
