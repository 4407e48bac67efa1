// Stand-in for UnityEngine's Animator: parameters, current state (Play) and IK goals are kept; no clips are played.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    public enum AvatarIKGoal { LeftFoot = 0, RightFoot = 1, LeftHand = 2, RightHand = 3 }

    public struct AnimatorStateInfo
    {
        internal int m_FullPath, m_ShortName;
        internal float m_NormalizedTime, m_Length, m_Speed;

        public int fullPathHash => m_FullPath;
        public float normalizedTime => m_NormalizedTime;
        public float length => m_Length;
        public float speed => m_Speed;
        public bool IsName(string name) { int h = Animator.StringToHash(name); return h == m_FullPath || h == m_ShortName; }
    }

    public class Animator : Behaviour
    {
        static readonly Dictionary<int, string> s_HashNames = new Dictionary<int, string>();

        Dictionary<int, float> m_Floats = new Dictionary<int, float>();
        Dictionary<int, bool> m_Bools = new Dictionary<int, bool>();
        Dictionary<int, AnimatorStateInfo> m_States = new Dictionary<int, AnimatorStateInfo>();
        Dictionary<int, Vector3> m_IKPositions = new Dictionary<int, Vector3>();
        Dictionary<int, float> m_IKPositionWeights = new Dictionary<int, float>();
        Dictionary<int, float> m_IKRotationWeights = new Dictionary<int, float>();

        public float speed { get; set; } = 1f;

        // CRC-32 of the UTF-8 name, as Unity uses; the name is remembered to tell full paths from short names.
        public static int StringToHash(string name)
        {
            uint crc = 0xFFFFFFFF;
            foreach (byte b in Encoding.UTF8.GetBytes(name ?? ""))
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320u : crc >> 1;
            }
            int hash = (int)~crc;
            lock (s_HashNames) s_HashNames[hash] = name;
            return hash;
        }

        public void SetFloat(string name, float value) => m_Floats[StringToHash(name)] = value;
        public void SetFloat(int id, float value) => m_Floats[id] = value;
        public float GetFloat(string name) => GetFloat(StringToHash(name));
        public float GetFloat(int id) => m_Floats.TryGetValue(id, out float v) ? v : 0f;
        public void SetBool(string name, bool value) => m_Bools[StringToHash(name)] = value;
        public void SetBool(int id, bool value) => m_Bools[id] = value;
        public bool GetBool(string name) => GetBool(StringToHash(name));
        public bool GetBool(int id) => m_Bools.TryGetValue(id, out bool v) && v;
        // A trigger stays set (no transition consumes it here); GetBool reads it.
        public void SetTrigger(string name) => SetBool(name, true);
        public void SetTrigger(int id) => SetBool(id, true);

        public void Play(string stateName) => Play(stateName, -1, float.NegativeInfinity);
        public void Play(string stateName, int layer) => Play(stateName, layer, float.NegativeInfinity);
        public void Play(string stateName, int layer, float normalizedTime) => Play(StringToHash(stateName), layer, normalizedTime);
        public void Play(int stateNameHash) => Play(stateNameHash, -1, float.NegativeInfinity);
        public void Play(int stateNameHash, int layer) => Play(stateNameHash, layer, float.NegativeInfinity);
        /// <summary>
        /// This only records the state: Unity starts playing the state's clip, but here nothing
        /// advances normalizedTime afterwards, and length and speed are fixed at 1 instead of
        /// coming from the clip.
        /// </summary>
        public void Play(int stateNameHash, int layer, float normalizedTime)
        {
            if (layer < 0) layer = 0;
            int full = stateNameHash, shortHash = stateNameHash;
            string name;
            lock (s_HashNames) s_HashNames.TryGetValue(stateNameHash, out name);
            if (name != null)
            {
                int dot = name.LastIndexOf('.');
                if (dot >= 0) shortHash = StringToHash(name.Substring(dot + 1));
                else full = StringToHash(LayerName(layer) + "." + name);
            }
            m_States.TryGetValue(layer, out AnimatorStateInfo current);
            float time = float.IsNegativeInfinity(normalizedTime) ? (current.m_FullPath == full ? current.m_NormalizedTime : 0f) : normalizedTime;
            m_States[layer] = new AnimatorStateInfo { m_FullPath = full, m_ShortName = shortHash, m_NormalizedTime = time, m_Length = 1f, m_Speed = 1f };
        }
        static string LayerName(int layer) => layer == 0 ? "Base Layer" : "Layer " + layer;

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) =>
            m_States.TryGetValue(layerIndex, out AnimatorStateInfo s) ? s : new AnimatorStateInfo { m_Length = 1f, m_Speed = 1f };

        public void SetIKPosition(AvatarIKGoal goal, Vector3 goalPosition) => m_IKPositions[(int)goal] = goalPosition;
        public Vector3 GetIKPosition(AvatarIKGoal goal) => m_IKPositions.TryGetValue((int)goal, out Vector3 v) ? v : transform.position;
        // IK rotations and the look-at weight are not kept: nothing reads them back.
        public void SetIKRotation(AvatarIKGoal goal, Quaternion goalRotation) { }
        public void SetIKPositionWeight(AvatarIKGoal goal, float value) => m_IKPositionWeights[(int)goal] = Mathf.Clamp01(value);
        public float GetIKPositionWeight(AvatarIKGoal goal) => m_IKPositionWeights.TryGetValue((int)goal, out float v) ? v : 0f;
        public void SetIKRotationWeight(AvatarIKGoal goal, float value) => m_IKRotationWeights[(int)goal] = Mathf.Clamp01(value);
        public float GetIKRotationWeight(AvatarIKGoal goal) => m_IKRotationWeights.TryGetValue((int)goal, out float v) ? v : 0f;
        public void SetLookAtWeight(float weight) { }
    }
}
