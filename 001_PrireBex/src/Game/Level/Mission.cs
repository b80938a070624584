using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using PrireBex.Game.Entities;

namespace PrireBex.Game.Level
{
	public class Mission
	{
		private GameModule Module;
		public Level Level;
		private Vector2 m_gravity = new Vector2(0f, 400f);
		public Vector2 Gravity
		{
			get
			{
				return m_gravity;
			}
			set
			{
				m_gravity = value;
				if (Module != null)
					Module.PhysicsSimulator.Gravity = m_gravity;
			}
		}
		private Vector2 m_mission_size = new Vector2(1280, 720);
		public Vector2 MissionSize
		{
			get
			{
				return m_mission_size;
			}
			set
			{
				m_mission_size = value;
			}
		}
		private int[] m_mission_settings = new int[0];

		[ContentSerializerAttribute(Optional = true)]
		public int[] MissionSettings
		{
			get
			{
				return m_mission_settings;
			}
			set
			{
				m_mission_settings = value;
			}
		}

		[ContentSerializerAttribute(Optional = true)]
		public List<MissionEntity> Entities = new List<MissionEntity>();

		public void Load(GameModule module)
		{
			Module = module;
			Module.PhysicsSimulator.Gravity = Gravity;
			Level.Initialize(module, MissionSize);
			//Only create the entities if we are a client remote or local server.
			//IE, only don't create entities if we are the standard client
			if (module.NetworkManager.IsServer || module.NetworkManager.ActiveSession == null)
			{
				foreach (MissionEntity me in Entities)
				{
					//Request a new entity from the mission editor
					Entity e = module.EntityFactory.Request(me.Type, null, 0, true, true);
					e.EditorGUID = me.EditorGUID;

					//get the entity's type
					Type entityType = e.GetType();

					//iterate through the entity's properties to override the defaults
					foreach (MissionEntityProperty property in me.Properties)
					{
						if (property.IsProperty)
						{
							System.Reflection.PropertyInfo propertyInfo = entityType.GetProperty(property.Name);
							propertyInfo.SetValue(e, property.Value, null);
						}
						else if (property.IsField)
						{
							System.Reflection.FieldInfo fieldInfo = entityType.GetField(property.Name);
							fieldInfo.SetValue(e, property.Value);
						}
					}
				}
			}
		}

		public void MissionEntityCreated (Guid guid)
		{
			foreach (MissionEntity me in Entities)
			{
				//We found the entity we are looking for.
				if (me.EditorGUID == guid)
				{
					//Retrieve the entity that was created
					Entity e = this.Module.EntityManager.GetEntity(guid);

					//get the entity's type
					Type entityType = e.GetType();

					//iterate through the entity's properties to override the defaults
					foreach (MissionEntityProperty property in me.Properties)
					{
						if (property.LocalOnly == true)
							continue; //we don't want to touch these!

						if (property.IsProperty)
						{
							System.Reflection.PropertyInfo propertyInfo = entityType.GetProperty(property.Name);
							propertyInfo.SetValue(e, property.Value, null);
						}
						else if (property.IsField)
						{
							System.Reflection.FieldInfo fieldInfo = entityType.GetField(property.Name);
							fieldInfo.SetValue(e, property.Value);
						}
					}
				}
			}
		}

		public void UnLoad()
		{
			Level.Dispose();
		}

		public static Mission CreateNewMission()
		{
			Mission mission = new Mission();
			mission.Level = new Level();
			mission.Level.Resources = new LevelResources();
			mission.Level.Layout = new Layout.LevelLayout();
			mission.Level.Collision = new Collision.LevelCollision();

			return mission;
		}
	}
}
