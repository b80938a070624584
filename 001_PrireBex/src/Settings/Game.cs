/*
 * Holds the profile-bound game settings in static fields and persists them to a small binary file
 * in the storage container. Every setter marks the settings dirty, and the volume setters also
 * push the value straight to the media player or the sound effect master volume. Load and Save
 * only ask the storage manager for a container and pass a handler as the callback, and the handler
 * does the file work. Save does nothing until a load has finished, so settings are never written
 * before the stored ones have been read.
 */
using System.IO;

using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Storage;

namespace PrireBex.Settings {
	// These are game-wide (specific to the title) settings, they are bound to the profile, not the machine
	public static class Game {

		//--- Static Members

		// ShowPlayerNames
			private static bool m_show_player_names = false;

			public static bool ShowPlayerNames {
				get { return m_show_player_names; }
				set {
					m_show_player_names = value;
					IsSaveRequired = true;
				}
			}

		// MusicVolume
			private static float m_volume_music = 0.3f;

			public static float MusicVolume {
				get { return m_volume_music; }
				set {
					m_volume_music = value;

					// A music volume of exactly zero mutes the media player, and any other value
					// unmutes it.
					if (value == 0.0f) MediaPlayer.IsMuted = true;
					else MediaPlayer.IsMuted = false;

					MediaPlayer.Volume = value;

					IsSaveRequired = true;
				}
			}

		// SoundVolume
			private static float m_volume_sound = 1.0f;

			public static float SoundVolume {
				get { return m_volume_sound; }
				set {
					m_volume_sound = value;

					Microsoft.Xna.Framework.Audio.SoundEffect.MasterVolume = value;

					IsSaveRequired = true;
				}
			}

		// EnableGore
			private static bool m_enable_gore = true;

			public static bool EnableGore {
				get { return m_enable_gore; }
				set {
					m_enable_gore = value;
					IsSaveRequired = true;
				}
			}

		// EnableNetworkSharing
			private static bool m_enable_network_sharing = false;

			public static bool EnableNetworkSharing {
				get { return m_enable_network_sharing; }
				set {
					m_enable_network_sharing = value;
					IsSaveRequired = true;
				}
			}

		// IsLoaded
			private static bool m_is_loaded;

			public static bool IsLoaded {
				get { return m_is_loaded; }
				private set { m_is_loaded = value; }
			}

		// IsSaveRequired
			private static bool m_is_save_required;

			public static bool IsSaveRequired {
				get { return m_is_save_required; }
				private set { m_is_save_required = value; }
			}

		//--- Static Functions

		public static void Load() {
			if (GlobalStorageManager.CanSaveData == false) return;

			GlobalStorageManager.GetContainerAsync(HandleLoad);
		}

		private static void HandleLoad(StorageContainer container) {
			string file_name = Path.Combine(container.Path, "settings_cache.dat");

			if (File.Exists(file_name)) {
				FileStream fs = new FileStream(file_name, FileMode.Open);
				BinaryReader br = new BinaryReader(fs);

				// If the file is short or unreadable, reading stops at the failing field, and that
				// field and the ones after it keep their current values.
				try {
					// Fields are read in the same order HandleSave writes them, so changing either
					// order makes existing files load into the wrong settings.
					ShowPlayerNames = br.ReadBoolean();
					MusicVolume = br.ReadSingle();
					SoundVolume = br.ReadSingle();
					EnableGore = br.ReadBoolean();
					EnableNetworkSharing = br.ReadBoolean();
				}
				catch { }

				br.Close();
				fs.Dispose();
			}
			else {
				// Forcing the volume to be set to well known vals...
				MusicVolume = MusicVolume;
				SoundVolume = SoundVolume;
			}

			// The setters above set IsSaveRequired, so it is cleared here to show that memory now
			// matches storage.
			IsLoaded = true;
			IsSaveRequired = false;
		}

		public static void Save() {
			if (IsLoaded == false || GlobalStorageManager.CanSaveData == false) return;

			GlobalStorageManager.GetContainerAsync(HandleSave);
		}

		private static void HandleSave(StorageContainer container) {
			string file_name = Path.Combine(container.Path, "settings_cache.dat");

			FileStream fs = null;
			try {
				// FileMode.Create truncates an existing file, so each save rewrites all five
				// fields from the start.
				fs = new FileStream(file_name, FileMode.Create);
				BinaryWriter writer = new BinaryWriter(fs);

				writer.Seek(0, SeekOrigin.Begin);

				writer.Write(m_show_player_names);
				writer.Write(m_volume_music);
				writer.Write(m_volume_sound);
				writer.Write(m_enable_gore);
				writer.Write(m_enable_network_sharing);

				writer.Flush();

				writer.Close();
				fs.Dispose();

				IsSaveRequired = false;
			}
			catch {
				// Closing may fail again on the data still buffered, but it frees the file.
				try { if (fs != null) fs.Dispose(); } catch {}
			}
		}

	}
}
