/*
 * Abstract base for usable devices: subclasses implement UseDevice, and Use decides whether to
 * call it, then charges the resource, marks the device in use, fires OnUseDevice and starts the
 * use cooldown. Update, called once per frame, counts CurrentCooldown down and clears InUse after
 * more than three updates with no use once the cooldown has run out. OnSelect starts the select
 * cooldown. Resource levels are floats that the public setters clamp to between 0 and
 * MaxResourceLevel. Time resources drain by seconds of use, Unit resources drain by one per use,
 * and None never drains.
 */
using System;
using Microsoft.Xna.Framework;

using PrireBex.Game.Objects.Devices.Management;

namespace PrireBex.Game.Objects.Devices
{
	/// <summary>
	/// Device Base.
	/// </summary>
	public abstract class Device : IEquatable<Device>
	{
		/// <summary>
		/// Device Controller used to apply cooldown deceleration for ALL devices regardless of whether
		/// there is a timer or not. Multiply all device cooldowns by this value. (0 - 1.0f)
		/// </summary>
		public static float CooldownMultiplier = 1.0f;
		/// <summary>
		/// When a subclass sets this, Update ignores the static CooldownMultiplier, so that
		/// device's cooldown runs in real time.
		/// </summary>
		protected bool DisableCooldownMultiplier = false;

		/// <summary>
		/// Delegate to link together devices.
		/// </summary>
		public delegate void OnUseDeviceDelegate(Device d);
		/// <summary>
		/// Use invokes this directly after every successful use, so a handler must be attached
		/// before the first successful Use.
		/// </summary>
		public OnUseDeviceDelegate OnUseDevice;

		/// <summary>
		/// Counts the number of frames which have passed since using the device.
		/// </summary>
		protected byte FramesSinceUse = 0;

		private GameModule _prop_ParentModule;
		/// <summary>
		/// Gets the module instance which owns this device.
		/// </summary>
		public GameModule ParentModule {
			get { return _prop_ParentModule; }
			private set { _prop_ParentModule = value; }
		}

		private PlayerInput _prop_CurrentInput;
		/// <summary>
		/// Gets/Sets the last player input command.
		/// </summary>
		public PlayerInput CurrentInput {
			get { return _prop_CurrentInput; }
			private set { _prop_CurrentInput = value; }
		}

		private Player _prop_ControllingPlayer;
		/// <summary>
		/// Gets the player that is currently controlling the device.
		/// </summary>
		public Player ControllingPlayer {
			get { return _prop_ControllingPlayer; }
			private set { _prop_ControllingPlayer = value; }
		}
		/// <summary>
		/// Sets the player that is controlling this particular instance of the device.
		/// </summary>
		/// <param name="p">Controlling Player</param>
		public void BindPlayer(Player p)
		{
			ControllingPlayer = p;
		}

		private DeviceUsageType _prop_Usage;
		/// <summary>
		/// Gets the device's assigned usage type.
		/// </summary>
		public DeviceUsageType Usage {
			get { return _prop_Usage; }
			protected set { _prop_Usage = value; }
		}

		private ushort _prop_Type;
		/// <summary>
		/// Gets the device's type ID. This is used for linking
		/// devices together per-player.
		/// </summary>
		public ushort Type {
			get { return _prop_Type; }
			protected set { _prop_Type = value; }
		}

		private int _prop_UsagePriority;
		/// <summary>
		/// Gets the usage priority of this device. Anything higher than 100 is permanent usage; Non-Selectable.
		/// </summary>
		public int UsagePriority {
			get { return _prop_UsagePriority; }
			protected set { _prop_UsagePriority = value; }
		}

		private string _prop_Name;
		/// <summary>
		/// Gets the device's name.
		/// </summary>
		public string Name {
			get { return _prop_Name; }
			protected set { _prop_Name = value; }
		}

		private bool _prop_InUse;
		/// <summary>
		/// Gets whether this device is in use at the moment.
		/// </summary>
		/// <value><c>true</c> if in use; otherwise, <c>false</c>.</value>
		public bool InUse {
			get { return _prop_InUse; }
			protected set { _prop_InUse = value; }
		}

		private bool _prop_IsLocked;
		/// <summary>
		/// Gets whether this device is locked for use.
		/// </summary>
		/// <value><c>true</c> if locked; otherwise, <c>false</c>.</value>
		public bool IsLocked {
			get { return _prop_IsLocked; }
			protected set { _prop_IsLocked = value; }
		}
		/// <summary>
		/// Gets whether this device can be selected.
		/// </summary>
		public bool Selectable {
			get {
				// Uses the same resource test as Use, but ignores CurrentCooldown and IsLocked, so
				// a device on cooldown still counts as selectable.
				return (ResourceLevel > 0 || ResourceType == DeviceResourceType.None);
			}
		}

		private DeviceResourceType _prop_ResourceType;
		/// <summary>
		/// Gets the resource type required by this device to be able to function.
		/// </summary>
		public DeviceResourceType ResourceType {
			get { return _prop_ResourceType; }
			protected set { _prop_ResourceType = value; }
		}

		private float _prop_ResourceLevel;
		/// <summary>
		/// Gets the current resource level.
		/// </summary>
		public float ResourceLevel {
			get { return _prop_ResourceLevel; }
			protected set { _prop_ResourceLevel = value; }
		}

		private float _prop_MaxResourceLevel;
		/// <summary>
		/// Gets the maximum resource level possible for this device.
		/// </summary>
		public float MaxResourceLevel {
			get { return _prop_MaxResourceLevel; }
			protected set { _prop_MaxResourceLevel = value; }
		}
		/// <summary>
		/// Fills all of the resources of this device.
		/// </summary>
		public void FillResources()
		{
			ResourceLevel = MaxResourceLevel;
		}
		/// <summary>
		/// Grants this device the passed amount of resources.
		/// </summary>
		public void GiveResources(float value)
		{
			// Negative amounts throw. The sum is clamped to the maximum, so a level of 8 with a
			// maximum of 10 plus 5 gives 10.
			if(value < 0) throw new Exception("Cannot remove resources via the GiveResources function!");
			ResourceLevel = MathHelper.Clamp(ResourceLevel + value, 0, MaxResourceLevel);
		}
		/// <summary>
		/// Sets the resources of the device.
		/// </summary>
		public void SetResources(float value)
		{
			// Takes any value, including negatives, and clamps it: -3 becomes 0 and a value above
			// the maximum becomes MaxResourceLevel.
			ResourceLevel = MathHelper.Clamp(value, 0, MaxResourceLevel);
		}

		private float _prop_SelectCooldown;
		/// <summary>
		/// Gets the amount of time after selection before this device can be used.
		/// </summary>
		public float SelectCooldown {
			get { return _prop_SelectCooldown; }
			protected set { _prop_SelectCooldown = value; }
		}

		private float _prop_UseCooldown;
		/// <summary>
		/// Gets the amount of time before this device can be used again.
		/// </summary>
		public float UseCooldown {
			get { return _prop_UseCooldown; }
			protected set { _prop_UseCooldown = value; }
		}

		private float _prop_CurrentCooldown;
		/// <summary>
		/// Gets the current cooldown for this device.
		/// </summary>
		public float CurrentCooldown {
			get { return _prop_CurrentCooldown; }
			private set { _prop_CurrentCooldown = value; }
		}
		/// <summary>
		/// Gets the current percentage value of the current cooldown.
		/// </summary>
		public float CurrentCooldownPercent {
			get {
				// Update can leave the cooldown slightly below zero after its last decrement; this
				// case reports 0 for that as well.
				if(CurrentCooldown <= 0) return 0;
				// The divisor is the larger of the two configured cooldowns, so a fresh cooldown
				// of either kind gives at most 1. For example, SelectCooldown 0.5, UseCooldown 2
				// and CurrentCooldown 1 give 0.5.
				var m = Math.Max(SelectCooldown, UseCooldown);
				return CurrentCooldown / m;
			}
		}
		/// <summary>
		/// Resets the cooldown to zero.
		/// </summary>
		public void ResetCooldown()
		{
			CurrentCooldown = 0;
		}

		/// <summary>
		/// Handles the use functionality of the device. Overriding classes
		/// should be called first, using "bool", as to abort before
		/// the base class is triggered if necessary.
		/// </summary>
		/// <param name="elapsed">Seconds elapsed since last update.</param>
		/// <param name="input">Player input data.</param>
		/// <returns>Whether the device was used successfully.</returns>
		public abstract bool UseDevice(float elapsed, PlayerInput input);
		/// <summary>
		/// Called when the device is selected.
		/// </summary>
		public virtual void OnSelect()
		{
			// Selecting only ever raises the remaining cooldown, so selecting during a longer use
			// cooldown does not shorten it.
			if(SelectCooldown > CurrentCooldown) CurrentCooldown = SelectCooldown;
		}
		/// <summary>
		/// Determines whether the given device is the same as the current device.
		/// </summary>
		public virtual bool Equals(Device d)
		{
			// Equality compares only the type ID, so two instances of the same type bound to
			// different players count as equal.
			return d.Type == Type;
		}

		public Device(GameModule gm, ushort type)
		{
			Type = type;
			ParentModule = gm;
		}

		/// <summary>
		/// Uses the device.
		/// </summary>
		/// <param name="elapsed">Seconds elapsed since last update.</param>
		/// <param name="input">Player input data.</param>
		public virtual void Use(float elapsed, PlayerInput input)
		{
			// Nothing happens while the device is locked or any cooldown remains, and both are
			// checked before resources, so a blocked attempt costs nothing.
			if(CurrentCooldown <= 0 && !IsLocked)
			{
				if(ResourceLevel > 0 || ResourceType == DeviceResourceType.None)
				{
					if(ResourceType == DeviceResourceType.Time)
					{
						// Time resources are measured in seconds. The elapsed value passed to
						// UseDevice is capped at what remains, so the level lands exactly on zero:
						// with 0.2 left and 0.5 elapsed, UseDevice gets 0.2 and the level becomes
						// 0.
						if(elapsed > ResourceLevel) elapsed = ResourceLevel;
						if(UseDevice(elapsed, input))
						{
							// Resources are only taken when UseDevice reports success, so a
							// refused use drains nothing.
							ResourceLevel -= elapsed;
							InUse = true;
							// Resetting the frame counter keeps InUse true for as long as uses
							// keep arriving every few frames.
							FramesSinceUse = 0;
							OnUseDevice(this);
							// The use cooldown only extends a longer cooldown already running; it
							// never cuts it short.
							if(UseCooldown > CurrentCooldown) CurrentCooldown = UseCooldown;
						}
					}
					else if(ResourceType == DeviceResourceType.Unit)
					{
						if(UseDevice(elapsed, input))
						{
							// Unit resources cost exactly one per successful use, no matter how
							// much time has elapsed.
							ResourceLevel -= 1;
							InUse = true;
							FramesSinceUse = 0;
							OnUseDevice(this);
							if(UseCooldown > CurrentCooldown) CurrentCooldown = UseCooldown;
						}
					}
					else if(ResourceType == DeviceResourceType.None)
					{
						if(UseDevice(elapsed, input))
						{
							InUse = true;
							FramesSinceUse = 0;
							OnUseDevice(this);
							if(UseCooldown > CurrentCooldown) CurrentCooldown = UseCooldown;
						}
					}
					else throw new Exception("Unhandled Resource Type!");
				}
			}
		}
		/// <summary>
		/// Updates the device.
		/// </summary>
		/// <param name="elapsed">Seconds elapsed since last update.</param>
		public virtual void Update(float elapsed)
		{
			// Scales only the time used for the countdown. For example, a multiplier of 0.5 with
			// 0.016 s elapsed takes 0.008 off the cooldown, so cooldowns last twice as long.
			if(CooldownMultiplier != 1f && !DisableCooldownMultiplier) elapsed = elapsed * CooldownMultiplier;

			// The counter only advances while InUse is true, because && short-circuits. With a use
			// at update 0, updates 1 to 3 count 1 to 3, and update 4 reaches 4 > 3, which ends
			// usage if the cooldown has expired.
			if(InUse && ++FramesSinceUse > 3 && CurrentCooldown <= 0)
			{
				// InUse is cleared before EndUseDevice runs, so overrides of EndUseDevice already
				// see the device as idle.
				InUse = false;
				EndUseDevice();
			}

			// The countdown happens after the end-of-use check, so ending usage waits one extra
			// update after the cooldown reaches zero. The value may go below zero, and every check
			// treats that as ready.
			if(CurrentCooldown > 0) CurrentCooldown -= elapsed;
		}
		/// <summary>
		/// Performs stop behaviors for the device once usage has ended.
		/// </summary>
		public virtual void EndUseDevice()
		{

		}
	}
}
