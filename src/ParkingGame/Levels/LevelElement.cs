using System.Collections.Generic;
using UnityEngine;

namespace ParkingGame.Levels
{
    /// <summary>
    /// A part of a level whose settings are saved in the level file as a parameter dictionary.
    /// </summary>
    public class LevelElement : MonoBehaviour
    {
        protected Dictionary<object, object> elementParameters;

        protected virtual void Awake()
        {
        }

        protected virtual void OnDestroy()
        {
        }

        protected virtual void ElementParametersLoaded()
        {
        }

        protected virtual void ElementParametersSaving()
        {
        }

        public virtual void ResetObjectState()
        {
        }

        /// <summary>
        /// Hands in the parameters the level loader read for this element.
        /// </summary>
        public void LoadElementParameters(Dictionary<object, object> parameters)
        {
            elementParameters = parameters;
            ElementParametersLoaded();
        }

        /// <summary>
        /// Takes out the element's parameters for the level editor to save.
        /// </summary>
        public Dictionary<object, object> SaveElementParameters()
        {
            ElementParametersSaving();
            return elementParameters;
        }
    }
}
