using System.Linq;
using PrireBex.Game;
using PrireBex.Animation;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;

namespace PrireBex.Menu
{
	public abstract class Screen
	{
		protected ScreenSet Set;
		public GameModule ParentModule;

		public Screen PreviousScreen;

		public ItemList Items;

		public bool Locked { get; protected set; }

		private SoundEffect SelectionChangeSoundEffect;
		private SoundEffectInstance SelectionChangeSoundEffectInstance;

		private SoundEffect UseSoundEffect;
		private SoundEffectInstance UseSoundEffectInstance;

		private bool IgnoreSelectionSoundRequest = false;

		private const int C_FIRST_INPUT_DELAY = 30;
		private const int C_INPUT_DELAY = 10;
		private int InputRepeatDelay = 0;

		public abstract void Initialize(); //This method is abstracted in order to perform setup before the content is loaded but is available from the get go.
		
		public Screen(GameModule module, ScreenSet set)
		{
			Set = set;
			ParentModule = module;
			Items = new ItemList(module);
			Items.OnSelectionChanged += new ItemList.SelectionChangedCallback(Items_OnSelectionChanged);
			Initialize();
			LoadResources();
		}

		/// <summary>
		/// Loads the sound effect that will be played every time a new item is selected.
		/// </summary>
		/// <param name="soundPath"></param>
		public void LoadSelectionChangedSound (string soundPath)
		{
			SelectionChangeSoundEffect = ParentModule.Content.Load<SoundEffect>(ResourcePool.Audio, soundPath);
		}

		/// <summary>
		/// Plays the selection change sound effect.
		/// </summary>
		public void PlaySelectionChangeSound ()
		{
			if (IgnoreSelectionSoundRequest)
			{
				IgnoreSelectionSoundRequest = false;
			}
			else if (SelectionChangeSoundEffect != null)
			{
				if (SelectionChangeSoundEffectInstance == null)
					SelectionChangeSoundEffectInstance = SelectionChangeSoundEffect.Play(1, 0, 0, false);
				else
				{
					if (SelectionChangeSoundEffectInstance.State == SoundState.Paused)
						SelectionChangeSoundEffectInstance.Resume();
					else if (SelectionChangeSoundEffectInstance.State == SoundState.Stopped)
						SelectionChangeSoundEffectInstance.Play();
				}
			}
		}

		/// <summary>
		/// Load the sound effect that will be played every time a value is changed by the player.
		/// For instance, you pressing left or right to change a swich value.
		/// </summary>
		/// <param name="soundPath">The path to the sound effect file, relative to the audio content path.</param>
		public void LoadUseSound (string soundPath)
		{
			UseSoundEffect = ParentModule.Content.Load<SoundEffect>(ResourcePool.Audio, soundPath);
		}

		/// <summary>
		/// Plays the value change sound effect.
		/// </summary>
		public void PlayUseSound ()
		{
			if (UseSoundEffect != null)
			{
				if (UseSoundEffectInstance == null)
					UseSoundEffectInstance = UseSoundEffect.Play(1, 0, 0, false);
				else
				{
					if (UseSoundEffectInstance.State == SoundState.Paused)
						UseSoundEffectInstance.Resume();
					else if (UseSoundEffectInstance.State == SoundState.Stopped)
						UseSoundEffectInstance.Play();
				}
			}
		}

		/// <summary>
		/// This method sets the selection index of this menu to its initial value and ignores the selection change event.
		/// </summary>
		public virtual void Reset()
		{
			if (Items.Count > 0)
			{
				IgnoreSelectionSoundRequest = true;
				Items.Select(0);
			}
		}

		/// <summary>
		/// Loads all the items resources.
		/// This method is virtual as, it can be overriden to load more resources when screens use multiple lists or custom content objects.
		/// </summary>
		public virtual void LoadResources()
		{
			foreach (Item item in Items)
				item.LoadResources(ParentModule.Content);
		}

		public virtual void Activate()
		{

		}

		public virtual void Update(float elapsed)
		{
			foreach (Item item in Items)
				item.Update(elapsed);
		}

		public virtual void HandleInput(PlayerInput inputState)
		{
			if (Items.Count == 0)
				return;

			//Down
			if (inputState.StickLeft.StickOrientation.Y < -0.6f || inputState.DPad.Down.IsPressed)
			{
				if (inputState.StickLeft.IsNewlyMovedDown || inputState.DPad.Down.IsNewlyPressed)
				{
					Items.ChangeSelection(1);
					InputRepeatDelay = C_FIRST_INPUT_DELAY;
				}
				else if (--InputRepeatDelay == 0)
				{
					InputRepeatDelay = C_INPUT_DELAY;
					Items.ChangeSelection(1);
				}
			}

			//Up
			if (inputState.StickLeft.StickOrientation.Y > 0.6f || inputState.DPad.Up.IsPressed)
			{
				if (inputState.StickLeft.IsNewlyMovedUp || inputState.DPad.Up.IsNewlyPressed)
				{
					Items.ChangeSelection(-1);
					InputRepeatDelay = C_FIRST_INPUT_DELAY;
				}
				else if (--InputRepeatDelay == 0)
				{
					InputRepeatDelay = C_INPUT_DELAY;
					Items.ChangeSelection(-1);
				}
			}

			//A
			if (inputState.ButtonA.IsNewlyPressed)
			{
				if (Items[Items.SelectedIndex].OnUse != null && Items[Items.SelectedIndex].Enabled)
					PlayUseSound();
				Items[Items.SelectedIndex].Use();
			}

			//All items handle input
			Items[Items.SelectedIndex].HandleInput(inputState);
		}

		public virtual void Draw()
		{
			foreach (Item item in Items)
				item.Draw(ParentModule.SpriteBatch);
		}

		private void Items_OnSelectionChanged(Item newItem)
		{
			PlaySelectionChangeSound();
		}
	}
}
