/*
 * JobDevice and JobDevicePlugin supply three device types, 501 to 503, so the engine's device
 * factory, type library, inventory and shop can be used without real game devices. WithDevices
 * adds the plugin to a running module's DeviceFactory and removes it afterwards, which also takes
 * the names out of the static DeviceTypeLibrary. The tests then load a shop to stock an inventory,
 * check that unknown and duplicate types are rejected, check how devices are slotted and selected
 * by usage, and follow resource spending through cooldowns and locks.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using PrireBex.Game;
using PrireBex.Game.Objects.Devices;
using PrireBex.Game.Objects.Devices.Management;
using Xunit;

namespace PrireBex.Tests
{
    /// <summary>The caller's device: every use succeeds and is counted; the caller may lock it.</summary>
    public class JobDevice : Device
    {
        /// <summary>
        /// Counts only the calls that reach UseDevice, so a use blocked by cooldown or lock leaves
        /// the count unchanged.
        /// </summary>
        public int Uses;

        public JobDevice(GameModule gm, ushort type, string name, DeviceUsageType usage, DeviceResourceType resource, int priority)
            : base(gm, type)
        {
            Name = name;
            Usage = usage;
            ResourceType = resource;
            UsagePriority = priority;
            // The cap of 5 is why SetResources(99) later reads back as 5; the 0.5 s cooldown
            // governs when the shield may be used again.
            MaxResourceLevel = 5;
            UseCooldown = 0.5f;
        }

        /// <summary>
        /// Lets a test toggle IsLocked from outside the class.
        /// </summary>
        public bool Locked { set { IsLocked = value; } }

        public override bool UseDevice(float elapsed, PlayerInput input)
        {
            Uses++;
            return true;
        }
    }

    /// <summary>The caller's plugin: a Blaster and a Cannon on A, a Shield on B.</summary>
    public class JobDevicePlugin : DeviceFactoryPlugin
    {
        public override void RegisterDeviceTypes()
        {
            // DeviceTypeLibrary is static, so these names outlive the module until
            // UnRegisterDeviceTypes destroys them. Creating the same name again throws, as one
            // test checks.
            DeviceTypeLibrary.CreateLookup("Blaster", 501);
            DeviceTypeLibrary.CreateLookup("Shield", 502);
            DeviceTypeLibrary.CreateLookup("Cannon", 503);
        }

        public override void UnRegisterDeviceTypes()
        {
            DeviceTypeLibrary.DestroyLookup("Blaster");
            DeviceTypeLibrary.DestroyLookup("Shield");
            DeviceTypeLibrary.DestroyLookup("Cannon");
        }

        /// <summary>
        /// Cannon has priority 0 and Blaster 1, so Cannon sorts first in the A list. Any other ID
        /// gives null here, and creating ID 999 through the factory throws.
        /// </summary>
        public override Device CreateDevice(GameModule game, ushort t)
        {
            switch (t)
            {
                case 501: return new JobDevice(game, t, "Blaster", DeviceUsageType.ButtonA, DeviceResourceType.Unit, 1);
                case 502: return new JobDevice(game, t, "Shield", DeviceUsageType.ButtonB, DeviceResourceType.Time, 1);
                case 503: return new JobDevice(game, t, "Cannon", DeviceUsageType.ButtonA, DeviceResourceType.Unit, 0);
            }
            return null;
        }
    }

    public class DeviceJobTests
    {
        /// <summary>Runs the test on a module whose device factory has the caller's plugin, removed again after.</summary>
        private static void WithDevices(Action<GameModule> test)
        {
            using (var game = new TestGame(g => new TestModule(g)))
            {
                game.Frames(1);
                var plugin = new JobDevicePlugin();
                game.ActiveModule.DeviceFactory.AddPlugin(plugin);
                // The finally block removes the plugin even when an assertion fails, so the static
                // library is emptied of these names before the next test registers them.
                try { test(game.ActiveModule); }
                finally { game.ActiveModule.DeviceFactory.RemovePlugin(plugin); }
            }
        }

        /// <summary>
        /// One update with these buttons held and the sticks and triggers at zero leaves the input
        /// reporting those buttons pressed.
        /// </summary>
        private static PlayerInput Pressing(Buttons buttons)
        {
            var input = new PlayerInput();
            input.Update(new GamePadState(Vector2.Zero, Vector2.Zero, 0, 0, buttons));
            return input;
        }

        [Fact]
        public void ShopLoadedFromContentStocksAnInventoryThatUsesDevicesByButton()
        {
            WithDevices(m =>
            {
                var shop = m.Content.Load<DeviceShop>(ResourcePool.Game, "TestData\\DeviceShopJob");
                var inventory = new DeviceInventory(m);
                // Each item gives its Amount to the device with its DeviceID; judging by the
                // selections checked below, GiveResources creates a device it does not already
                // hold.
                foreach (DeviceShopItem item in shop.SaleItems)
                    inventory.GiveResources(item.DeviceID, item.Amount);

                Assert.Equal(new[] { true, false }, shop.SaleItems.ConvertAll(i => i.AllowInTrial));
                Device blaster = inventory.GetDeviceList(DeviceUsageType.ButtonA).SelectedDevice;
                Device shield = inventory.GetDeviceList(DeviceUsageType.ButtonB).SelectedDevice;
                Assert.Equal("Blaster", blaster.Name);
                Assert.Equal(2f, shield.ResourceLevel);

                // Holding A and B for 0.5 s uses each slot's selected device once.
                inventory.HandleInput(Pressing(Buttons.A | Buttons.B), 0.5f);
                // The blaster is a unit device, so it spends one unit and ends at 2 (it started at
                // 3). The shield is a time device and spends the 0.5 s elapsed, going from 2 to
                // 1.5.
                Assert.Equal(2f, blaster.ResourceLevel);
                Assert.Equal(1.5f, shield.ResourceLevel);
            });
        }

        [Fact]
        public void FactoryAndTypeLibraryRejectUnknownAndDuplicateTypes()
        {
            WithDevices(m =>
            {
                Assert.Equal(502, DeviceTypeLibrary.GetType("Shield"));
                // An ID no plugin handles makes the factory throw.
                Assert.Throws<Exception>(() => m.DeviceFactory.CreateDevice(999));
                // A name already registered throws, even with a new ID.
                Assert.Throws<Exception>(() => DeviceTypeLibrary.CreateLookup("Shield", 9));
            });
            // Removing the plugin took its names out of the library.
            Assert.Throws<KeyNotFoundException>(() => DeviceTypeLibrary.GetType("Shield"));
        }

        [Fact]
        public void InventoryKeepsOneDevicePerTypeInTheSlotOfItsUsage()
        {
            WithDevices(m =>
            {
                var inventory = new DeviceInventory(m);
                Device blaster = inventory.AddDevice(501);
                Device cannon = inventory.AddDevice(503);
                Device shield = inventory.AddDevice(502);

                // Adding a type already held returns the existing instance.
                Assert.Same(blaster, inventory.AddDevice(501));
                DeviceList a = inventory.GetDeviceList(DeviceUsageType.ButtonA);
                Assert.Equal(new[] { cannon, blaster }, a.Devices);      // sorted by usage priority
                Assert.Same(blaster, a.SelectedDevice);                  // the A slot keeps its selection
                Assert.Same(shield, inventory.GetDeviceList(DeviceUsageType.ButtonB).SelectedDevice);
                // A slot with no devices has no selection.
                Assert.Null(inventory.GetDeviceList(DeviceUsageType.ButtonX).SelectedDevice);
                Assert.Null(inventory.Search(999));

                // The B slot emptied and stocked again selects its new device.
                DeviceList b = inventory.GetDeviceList(DeviceUsageType.ButtonB);
                // Removing the only B device clears the slot's selection.
                b.Remove(0);
                Assert.Null(b.SelectedDevice);
                Assert.Same(inventory.AddDevice(502), b.SelectedDevice);
            });
        }

        [Fact]
        public void UseChargesResourcesOnlyOffCooldownAndAnEmptiedDeviceGivesUpItsSlot()
        {
            WithDevices(m =>
            {
                var inventory = new DeviceInventory(m);
                // Each device here is created by GiveResources; Search then finds it by type ID.
                inventory.GiveResources(501, 1);
                inventory.GiveResources(503, 1);
                inventory.GiveResources(502, 2);
                DeviceList a = inventory.GetDeviceList(DeviceUsageType.ButtonA);
                var blaster = (JobDevice)inventory.Search(501);
                var shield = (JobDevice)inventory.Search(502);

                // A unit device spends one per use; once empty the slot falls back to its first device,
                // and selection skips the empty one.
                blaster.Use(0.1f, null);
                Assert.Equal(0f, blaster.ResourceLevel);
                Assert.Same(inventory.Search(503), a.SelectedDevice);
                // The only other A device is empty, so there is nothing to move to.
                Assert.False(a.SelectNextDevice());

                // A time device spends the seconds used, no more than it has, and waits out its cooldown.
                shield.Use(0.5f, null);
                // The first use spent 0.5 s (2 down to 1.5); this second use falls inside the 0.5
                // s cooldown and is refused, so Uses stays at 1.
                shield.Use(0.5f, null);
                Assert.Equal(1, shield.Uses);
                // Updating 0.6 s outlasts the cooldown.
                shield.Update(0.6f);
                shield.Locked = true;
                // A locked device refuses the use even off cooldown.
                shield.Use(0.5f, null);
                Assert.Equal(1, shield.Uses);
                shield.Locked = false;
                // Asking for 5 s spends only the 1.5 s left, bringing the level to 0.
                shield.Use(5f, null);
                Assert.Equal(0f, shield.ResourceLevel);

                shield.SetResources(99);
                Assert.Equal(5f, shield.ResourceLevel);
                // A negative amount throws.
                Assert.Throws<Exception>(() => shield.GiveResources(-1));
            });
        }
    }
}
