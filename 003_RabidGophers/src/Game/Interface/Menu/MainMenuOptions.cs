/*
 * Lets the player change sound and music volume, controller sensitivity, gore and network time
 * sharing, each as a stepped ScalingTextMenu item. Each item's OnItemChange callback writes the
 * chosen value straight into the game settings or, for sensitivity, the module. Activate works the
 * other way: it reads the current values back and selects the matching label. In trial mode the
 * time-sharing item is locked off, and Update re-runs Activate once trial mode ends.
 */
using PrireBex;
using PrireBex.Game;
using PrireBex.Menu;
using PrireBex.Settings;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;

namespace RabidGophers.Game.Interface.Menu
{
    /// <summary>
    /// Main menu's options screen
    /// </summary>
    class MainMenuOptions : MainMenuBaseScreen
    {
        #region Attributes
        private ScalingTextMenu m_sound_volume;
        private ScalingTextMenu m_music_volume;
        private ScalingTextMenu m_sensitivity;
        private ScalingTextMenu m_gore;
        private ScalingTextMenu m_network_sharing;
        #endregion

        #region Constructors
        public MainMenuOptions(GameModule module, MainMenu set)
            : base(module, set)
        {
        }
        #endregion

        #region Methods
        public override void Initialize()
        {
            base.Initialize();

            Title = "Options";
            // The options screen changes values in place with its items, so only the [B] Back hint
            // is shown.
            ShowSelectButton = false;

            m_sound_volume = new ScalingTextMenu("Sound");
            m_sound_volume.Center = new Vector2(180, 230);
            // The values are float literals because the callback unboxes SelectedValue with
            // (float); unboxing needs the exact boxed type, so storing a double or int here would
            // make that cast throw.
            m_sound_volume.AddItem("Off", 0.0f);
            m_sound_volume.AddItem("1", 0.1f);
            m_sound_volume.AddItem("2", 0.2f);
            m_sound_volume.AddItem("3", 0.3f);
            m_sound_volume.AddItem("4", 0.4f);
            m_sound_volume.AddItem("5", 0.5f);
            m_sound_volume.AddItem("6", 0.6f);
            m_sound_volume.AddItem("7", 0.7f);
            m_sound_volume.AddItem("8", 0.8f);
            m_sound_volume.AddItem("9", 0.9f);
            m_sound_volume.AddItem("10", 1.0f);
            // The lambda reads the field when it runs rather than when it is created, so it always
            // sees the item's current selection.
            m_sound_volume.OnItemChange = () =>
            {
                float sel = (float)m_sound_volume.SelectedValue;
                PrireBex.Settings.Game.SoundVolume = sel;
            };
            Items.Add(m_sound_volume);

            m_music_volume = new ScalingTextMenu("Music");
            m_music_volume.Center = new Vector2(180, 290);
            m_music_volume.AddItem("Off", 0.0f);
            m_music_volume.AddItem("1", 0.1f);
            m_music_volume.AddItem("2", 0.2f);
            m_music_volume.AddItem("3", 0.3f);
            m_music_volume.AddItem("4", 0.4f);
            m_music_volume.AddItem("5", 0.5f);
            m_music_volume.AddItem("6", 0.6f);
            m_music_volume.AddItem("7", 0.7f);
            m_music_volume.AddItem("8", 0.8f);
            m_music_volume.AddItem("9", 0.9f);
            m_music_volume.AddItem("10", 1.0f);
            m_music_volume.OnItemChange = () =>
            {
                float sel = (float)m_music_volume.SelectedValue;
                PrireBex.Settings.Game.MusicVolume = sel;
            };
            Items.Add(m_music_volume);

            m_sensitivity = new ScalingTextMenu("Sensitivity");
            m_sensitivity.Center = new Vector2(180, 350);
            // Labels are chosen to equal the enum member names, because Activate selects this item
            // by calling ToString on the module's current Sensitivity.
            m_sensitivity.AddItem("Low", ControllerSensitivity.Low);
            m_sensitivity.AddItem("Medium", ControllerSensitivity.Medium);
            m_sensitivity.AddItem("High", ControllerSensitivity.High);
            m_sensitivity.OnItemChange = () =>
            {
                (ParentModule as RabidGophersModule).Sensitivity = (ControllerSensitivity)m_sensitivity.SelectedValue;
            };
            Items.Add(m_sensitivity);


            m_gore = new ScalingTextMenu("Gore");
            m_gore.Center = new Vector2(180, 420);
            // Boxed bools back the (bool) casts in the gore callback. The same pattern is used for
            // time sharing below.
            m_gore.AddItem("Off", false);
            m_gore.AddItem("On", true);
            m_gore.OnItemChange = () =>
            {
                PrireBex.Settings.Game.EnableGore = (bool)m_gore.SelectedValue;
            };
            Items.Add(m_gore);


            m_network_sharing = new ScalingTextMenu("Time Sharing");
            m_network_sharing.Center = new Vector2(180, 490);
            m_network_sharing.AddItem("Off", false);
            m_network_sharing.AddItem("On", true);
            m_network_sharing.OnItemChange = () =>
            {
                PrireBex.Settings.Game.EnableNetworkSharing = (bool)m_network_sharing.SelectedValue;
            };
            Items.Add(m_network_sharing);
        }

        /// <summary>
        /// Items are matched by label text, not by value. A stored volume of 0.5 becomes 0.5 × 10 =
        /// 5 and selects "5". Zero is handled on its own because its label is "Off", not "0".
        /// </summary>
        public override void Activate()
        {
            base.Activate();

            // Set sound volume
            if (PrireBex.Settings.Game.SoundVolume == 0)
                m_sound_volume.SelectItem("Off");
            else
                m_sound_volume.SelectItem((PrireBex.Settings.Game.SoundVolume * 10).ToString());

            // Set music volume
            if (PrireBex.Settings.Game.MusicVolume == 0)
                m_music_volume.SelectItem("Off");
            else
                m_music_volume.SelectItem((PrireBex.Settings.Game.MusicVolume * 10).ToString());

            // Set sensitivity
            m_sensitivity.SelectItem((((ParentModule as RabidGophersModule).Sensitivity)).ToString());

            // Set gore
            if (PrireBex.Settings.Game.EnableGore)
                m_gore.SelectItem("On");
            else
                m_gore.SelectItem("Off");
                        
            // In trial mode the item is disabled and shown as Off whatever the stored setting is.
            // Otherwise it is enabled again and reflects EnableNetworkSharing.
            if (Guide.IsTrialMode)
            {
                m_network_sharing.Enabled = false;
                m_network_sharing.SelectItem("Off");
            }
            else
            {
                m_network_sharing.Enabled = true;

                // Set network sharing
                if (PrireBex.Settings.Game.EnableNetworkSharing)
                    m_network_sharing.SelectItem("On");
                else
                    m_network_sharing.SelectItem("Off");
            }
        }

        public override void Update(float elapsed)
        {
            base.Update(elapsed);

            // A disabled item outside trial mode means trial mode has ended since Activate last
            // ran. Calling Activate again enables the item and loads the real setting, and
            // afterwards the condition stays false.
            if (!m_network_sharing.Enabled && !Guide.IsTrialMode)
                Activate();
        }
        #endregion
    }
}
