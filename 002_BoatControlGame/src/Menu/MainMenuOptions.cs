/*
 * Options screen built on the main menu base, with a sound volume selector and a controller
 * sensitivity selector. A change to either is written to the game settings as soon as the player
 * moves it. Activate sets both selectors from the current settings, so the screen opens showing
 * the stored values.
 */
using Microsoft.Xna.Framework;
using PrireBex;
using PrireBex.Menu;
using PrireBex.Game;
using PrireBex.Settings;
using Microsoft.Xna.Framework.GamerServices;

namespace BoatControl.Game.Menu
{
    class MainMenuOptions : MainMenuBaseScreen
    {
        ScalingTextMenu m_sound_volume;
        ScalingTextMenu m_sensitivity;
        public MainMenuOptions(GameModule module, MainMenu set)
            : base(module, set) { }
        
        public override void Initialize()
        {
            base.Initialize();
            
            // Options take effect when they change, so the Select prompt is hidden while Back
            // stays.
            ShowSelectButton = false;

            m_sound_volume = new ScalingTextMenu("Sound");
            m_sound_volume.Center = new Vector2(260, 230);
            // Eleven steps from Off to 10 map to volumes 0 to 1 in tenths; each label is the
            // volume times ten.
            m_sound_volume.AddItem("Off", 0f);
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
            m_sound_volume.OnItemChange = delegate
            {
                // The selected value is the float passed to AddItem, and it is written straight
                // into the sound setting.
                float s = (float)m_sound_volume.SelectedValue;
                PrireBex.Settings.Game.SoundVolume = s;
            };
            Items.Add(m_sound_volume);

            m_sensitivity = new ScalingTextMenu("Sensitivity");
            m_sensitivity.Center = new Vector2(260, 300);
            // The labels match the enum names, which Activate relies on when it selects an item by
            // ToString.
            m_sensitivity.AddItem("Low", ControllerSensitivity.Low);
            m_sensitivity.AddItem("Medium", ControllerSensitivity.Medium);
            m_sensitivity.AddItem("High", ControllerSensitivity.High);
            m_sensitivity.OnItemChange = delegate
            {
                ControllerSensitivity c = (ControllerSensitivity)m_sensitivity.SelectedValue;
                (ParentModule as BoatModule).Sensitivity = c;
            };
            Items.Add(m_sensitivity);
        }

        public override void Activate()
        {
            base.Activate();
            
            // Zero maps to the Off label; any other volume becomes a label by multiplying by ten,
            // so 0.5 selects "5".
            if(PrireBex.Settings.Game.SoundVolume== 0)
                m_sound_volume.SelectItem("Off");
            else
                m_sound_volume.SelectItem((PrireBex.Settings.Game.SoundVolume * 10).ToString());
            
            m_sensitivity.SelectItem((ParentModule as BoatModule).Sensitivity.ToString());
        }

        public override void Update(float elapsed)
        {
            base.Update(elapsed);
        }
    }
}
