using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using PrireBex.Game;
using PrireBex.Animation;

namespace PrireBex.Menu
{
	public abstract class ScreenSet : IAnimatable
	{
		public GameModule ParentModule;

		public Dictionary<Type, Screen> Screens;
		public List<Screen> ActiveScreens;

		private SoundEffect BackSoundEffect;
		private SoundEffectInstance BackSoundEffectInstance;

		public Texture2D OverlayTexture;

		public enum TransitionEffectEnum { None, Fade }
		protected TransitionEffectEnum TransitionEffect = TransitionEffectEnum.Fade;
		private string[] m_animatable_fields = new string[] { "OverlayColor" };

		public bool IsFadingIn = false; //This boolean prevents yet more input after a selection has been made and we are fading to the next screen.
		public bool IsFadingOut = false; //This boolean is here to prevent the user from going to previous screen while we are fading out.

		public float FadeTime = 0.25f; //Seconds to fade to next screen.
		public Color OverlayColor = Color.TransparentBlack; //This variable is what we animate to get the whole fade effect.

		public ScreenSet(GameModule module)
		{
			ParentModule = module;

			Screens = new Dictionary<Type, Screen>();
			ActiveScreens = new List<Screen>(2);

			OverlayTexture = module.Content.Load<Texture2D>(ResourcePool.Shared, @"Textures\Interface\white_1px");

			SetupScreens();
		}

		/// <summary>
		/// Derived classes must fill out this method.
		/// </summary>
		public abstract void SetupScreens();

		/// <summary>
		/// Loads the sound effect that will be played when going back to any screen in this set.
		/// </summary>
		/// <param name="soundPath"></param>
		public void LoadBackSound(string soundPath)
		{
			BackSoundEffect = ParentModule.Content.Load<SoundEffect>(ResourcePool.Audio, soundPath);
		}

		/// <summary>
		/// Plays the back sound effect.
		/// </summary>
		public void PlayBackSound()
		{
			if (BackSoundEffect != null)
			{
				if (BackSoundEffectInstance == null)
					BackSoundEffectInstance = BackSoundEffect.Play(1, 0, 0, false);
				else
				{
					if (BackSoundEffectInstance.State == SoundState.Paused)
						BackSoundEffectInstance.Resume();
					else if (BackSoundEffectInstance.State == SoundState.Stopped)
						BackSoundEffectInstance.Play();
				}
			}
		}

		public string[] AnimatableFields { get { return m_animatable_fields; } }

		/// <summary>
		/// The animation controller takes calls this method to animate a float member of this class.
		/// </summary>
		/// <param name="property">The name of the property being animated.</param>
		/// <param name="value">The new value for the property.</param>
		public void Animate(string property, float value) { throw new NotImplementedException("This property has not been implemented for animation!"); }

		/// <summary>
		/// The animation controller takes calls this method to animate a Vector2 member of this class.
		/// </summary>
		/// <param name="property">The name of the property being animated.</param>
		/// <param name="value">The new value for the property.</param>
		public void Animate(string property, Vector2 value) { throw new NotImplementedException("This property has not been implemented for animation!"); }

		/// <summary>
		/// The animation controller takes calls this method to animate a Vector3 member of this class.
		/// </summary>
		/// <param name="property">The name of the property being animated.</param>
		/// <param name="value">The new value for the property.</param>
		public void Animate(string property, Vector3 value) { throw new NotImplementedException("This property has not been implemented for animation!"); }

		/// <summary>
		/// The animation controller takes calls this method to animate a Vector4 member of this class.
		/// </summary>
		/// <param name="property">The name of the property being animated.</param>
		/// <param name="value">The new value for the property.</param>
		public void Animate(string property, Vector4 value) { if (property == m_animatable_fields[0]) OverlayColor = new Color(value); else throw new NotImplementedException("This property has not been implemented for animation!"); }

		/// <summary>
		/// Retrieves the specified screen from the screen collection.
		/// </summary>
		/// <param name="t"></param>
		/// <returns>The screen object, or null if there is no screen of that type in this set.</returns>
		public Screen GetScreen(Type t)
		{
			if (Screens.ContainsKey(t))
				return Screens[t];
			return null;
		}

		/// <summary>
		/// Adds a screen to the screen set.
		/// </summary>
		/// <param name="s"></param>
		public void AddScreen(Screen s)
		{
			if (Screens.ContainsKey(s.GetType()))
				throw new Exception(string.Format("ScreenSet already contains a Screen of type: {0}", s.GetType()));

			Screens.Add(s.GetType(), s);
		}

		/// <summary>
		/// Changes the screen to the type specified and will store the previous type so that the screen set may return to the previous screen, when B is pressed.
		/// </summary>
		/// <param name="sType">The screen to change the set to.</param>
		public void ChangeScreen(Type sType)
		{
			ChangeScreen(sType, true);
		}

		/// <summary>
		/// Changes the screen to the type specified.
		/// </summary>
		/// <param name="sType">The screen we want to go to.</param>
		/// <param name="storePrevious">Whether or not we want to step back from this screen.</param>
		public void ChangeScreen(Type sType, bool storePrevious)
		{
			ChangeScreen(sType, storePrevious, false);
		}

		/// <summary>
		/// Changes the screen to the type specified.
		/// </summary>
		/// <param name="sType">The screen we want to go to.</param>
		/// <param name="storePrevious">Whether or not we want to step back from this screen.</param>
		public void ChangeScreen(Type sType, bool storePrevious, bool clearPrevious)
		{
			if (!Screens.ContainsKey(sType))
				throw new Exception("Could not find screen type");

			Screen next = Screens[sType];

			//Set the previous screen variable of the screen we're changing to, so we can always step back using B.
			if (ActiveScreens.Count > 0 && storePrevious)
				next.PreviousScreen = ActiveScreens[0];
			else if (clearPrevious)
				next.PreviousScreen = null;

			//Only add this screen to the list if it isn't already in the list.
			if (!ActiveScreens.Contains(next))
				ActiveScreens.Add(next);


			next.Activate();

			if (TransitionEffect == TransitionEffectEnum.Fade)
				BeginFadeToBlack();
			else if (ActiveScreens.Count > 1)
			{
				ActiveScreens[0].Reset();
				ActiveScreens.RemoveAt(0);
			}
		}

		/// <summary>
		/// Animates the Overlay texture to fade to black.
		/// </summary>
		private void BeginFadeToBlack()
		{
			if (IsFadingIn)
				return;
			IsFadingIn = true;
			OverlayColor = Color.TransparentBlack;
			ParentModule.Animator.Animate(this, "OverlayColor", Color.TransparentBlack, Color.Black, FadeTime, EndFadeToBlack, null, true);
		}

		/// <summary>
		/// This will be fired when the fade to black animation is finished.
		/// </summary>
		private void EndFadeToBlack()
		{
			if (ActiveScreens.Count > 1)
			{
				ActiveScreens[0].Reset();
				ActiveScreens.RemoveAt(0);
			}

			BeginFadeOut();
		}

		/// <summary>
		/// Animates the Overlay texture to fade back. Useful at the end of EndFadeToBlack.
		/// </summary>
		private void BeginFadeOut()
		{
			if (!IsFadingIn) //Can't even think of why we would ever get this exception, but if we do WE'RE in trouble.
				throw new Exception("This should NEVER happen!");

			IsFadingIn = false;
			IsFadingOut = true;
			ParentModule.Animator.Animate(this, "OverlayColor", Color.Black, Color.TransparentBlack, FadeTime, EndFadeOut, null, true);
		}

		/// <summary>
		/// This method will be fired when the fading back is finished, allows us to accept input again.
		/// </summary>
		private void EndFadeOut()
		{
			IsFadingOut = false;
		}

		public virtual void Update(float elapsed)
		{
			for (int ii = 0; ii < ActiveScreens.Count; ii++)
				ActiveScreens[ii].Update(elapsed);
		}

		public virtual void HandleInput(PlayerInput inputState)
		{
			if (IsFadingIn || IsFadingOut)
				return;

			//Handle return request.
			if (inputState.ButtonB.IsNewlyPressed && ActiveScreens.Count > 0 && ActiveScreens[0].PreviousScreen != null && ActiveScreens[0].Locked == false)
			{
				ChangeScreen(ActiveScreens[0].PreviousScreen.GetType(), false);
				PlayBackSound();
			}

			//Pass input on to current screen
			else if (ActiveScreens.Count > 0)
			{
				ActiveScreens[0].HandleInput(inputState);
			}
		}

		public void Draw()
		{
			//Draw current screen
			if (ActiveScreens.Count > 0)
				ActiveScreens[0].Draw();

			if (IsFadingIn || IsFadingOut)
				ParentModule.SpriteBatch.Draw(OverlayTexture, new Rectangle(0, 0, 1280, 720), OverlayColor);

		}
	}
}
