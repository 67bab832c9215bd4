// Stand-in for the Torque X engine (GarageGames.Torque.*), which no registry serves: written from this
// game's calls alone, it keeps objects, components, ticks and scenes, and draws nothing.
using System;
using System.Collections.Generic;
using System.Linq;
using GarageGames.Torque.Sim;

namespace GarageGames.Torque.Core
{
    /// <summary>
    /// Marks a component that the scene editor may create; the stand-in reads no scene files.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class TorqueXmlSchemaTypeAttribute : Attribute
    {
    }

    /// <summary>
    /// The components of one object; the host adds them with Add.
    /// </summary>
    public class ComponentList : List<TorqueComponent>
    {
        public T FindComponent<T>() where T : TorqueComponent
        {
            return this.OfType<T>().FirstOrDefault();
        }
    }

    public class TorqueObject
    {
        public string Name;
        /// <summary>
        /// Set to have the object unregistered at the end of the frame.
        /// </summary>
        public bool MarkForDelete;
        public ComponentList Components { get; } = new ComponentList();

        /// <summary>
        /// The scene that was loaded last when this object was registered.
        /// </summary>
        internal string m_sScene;

        /// <summary>
        /// A new object of the same type and values; each component is a fresh instance of its type,
        /// given CopyTo.
        /// </summary>
        public TorqueObject Clone()
        {
            TorqueObject xClone = (TorqueObject)Activator.CreateInstance(GetType());
            CopyTo(xClone);
            foreach (TorqueComponent xComponent in Components)
            {
                TorqueComponent xNew = (TorqueComponent)Activator.CreateInstance(xComponent.GetType());
                xComponent.CopyTo(xNew);
                xClone.Components.Add(xNew);
            }
            return xClone;
        }

        protected virtual void CopyTo(TorqueObject xObject)
        {
            xObject.Name = Name;
        }

        /// <summary>
        /// One frame of movement, after the tick callbacks.
        /// </summary>
        internal protected virtual void Advance(float fDt)
        {
        }

        /// <summary>
        /// Called when xParent leaves the database.
        /// </summary>
        internal protected virtual void ParentUnregistered(TorqueObject xParent)
        {
        }
    }

    public class TorqueComponent
    {
        public TorqueObject Owner { get; private set; }

        public virtual void CopyTo(TorqueComponent obj)
        {
        }

        protected virtual bool _OnRegister(TorqueObject owner)
        {
            Owner = owner;
            return true;
        }

        protected virtual void _OnUnregister()
        {
        }

        protected virtual void _RegisterInterfaces(TorqueObject owner)
        {
        }

        internal void Register(TorqueObject xOwner)
        {
            _RegisterInterfaces(xOwner);
            _OnRegister(xOwner);
        }

        internal void Unregister()
        {
            _OnUnregister();
        }
    }

    /// <summary>
    /// The registered objects of the running game; TorqueGame makes a new one for each game.
    /// </summary>
    public class TorqueObjectDatabase
    {
        public static TorqueObjectDatabase Instance { get; internal set; } = new TorqueObjectDatabase();

        private readonly List<TorqueObject> m_axObjects = new List<TorqueObject>();
        internal readonly List<string> m_asLoadedScenes = new List<string>();

        public void Register(TorqueObject obj)
        {
            obj.m_sScene = m_asLoadedScenes.LastOrDefault();
            m_axObjects.Add(obj);
            foreach (TorqueComponent xComponent in obj.Components)
            {
                xComponent.Register(obj);
            }
        }

        public List<T> FindObjects<T>() where T : TorqueObject
        {
            return m_axObjects.OfType<T>().ToList();
        }

        internal void Unregister(TorqueObject xObject)
        {
            if (!m_axObjects.Remove(xObject))
            {
                return;
            }
            ProcessList.Instance.Remove(xObject);
            foreach (TorqueComponent xComponent in xObject.Components)
            {
                xComponent.Unregister();
            }
            foreach (TorqueObject xOther in m_axObjects)
            {
                xOther.ParentUnregistered(xObject);
            }
        }

        /// <summary>
        /// Unregisters every object that matches, including those that unregistering marks in turn.
        /// </summary>
        internal void UnregisterWhere(Predicate<TorqueObject> xMatch)
        {
            TorqueObject xObject;
            while ((xObject = m_axObjects.Find(xMatch)) != null)
            {
                Unregister(xObject);
            }
        }

        internal void Advance(float fDt)
        {
            foreach (TorqueObject xObject in m_axObjects)
            {
                xObject.Advance(fDt);
            }
        }
    }

    /// <summary>
    /// Loads a scene from the table the host fills, in place of the editor's scene files.
    /// </summary>
    public static class SceneLoader
    {
        /// <summary>
        /// Scene path to the method that makes its objects; filled by the host.
        /// </summary>
        public static Dictionary<string, Func<IEnumerable<TorqueObject>>> Scenes { get; } = new Dictionary<string, Func<IEnumerable<TorqueObject>>>();

        public static IReadOnlyList<string> LoadedScenes
        {
            get { return TorqueObjectDatabase.Instance.m_asLoadedScenes; }
        }

        public static void Load(string sPath)
        {
            TorqueObjectDatabase.Instance.m_asLoadedScenes.Add(sPath);
            Func<IEnumerable<TorqueObject>> xMake;
            if (Scenes.TryGetValue(sPath, out xMake))
            {
                foreach (TorqueObject xObject in xMake())
                {
                    TorqueObjectDatabase.Instance.Register(xObject);
                }
            }
        }

        public static void Unload(string sPath)
        {
            TorqueObjectDatabase.Instance.UnregisterWhere(o => o.m_sScene == sPath);
            TorqueObjectDatabase.Instance.m_asLoadedScenes.Remove(sPath);
        }
    }
}
