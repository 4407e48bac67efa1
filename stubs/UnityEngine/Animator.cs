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
        public int shortNameHash => m_ShortName;
        public int nameHash => m_FullPath;
        public float normalizedTime => m_NormalizedTime;
        public float length => m_Length;
        public float speed => m_Speed;
        public bool IsName(string name) { int h = Animator.StringToHash(name); return h == m_FullPath || h == m_ShortName; }
    }

    public class RuntimeAnimatorController : Object { }

    public class Animator : Behaviour
    {
        static readonly Dictionary<int, string> s_HashNames = new Dictionary<int, string>();

        Dictionary<int, float> m_Floats = new Dictionary<int, float>();
        Dictionary<int, int> m_Ints = new Dictionary<int, int>();
        Dictionary<int, bool> m_Bools = new Dictionary<int, bool>();
        Dictionary<int, AnimatorStateInfo> m_States = new Dictionary<int, AnimatorStateInfo>();
        Dictionary<int, Vector3> m_IKPositions = new Dictionary<int, Vector3>();
        Dictionary<int, Quaternion> m_IKRotations = new Dictionary<int, Quaternion>();
        Dictionary<int, float> m_IKPositionWeights = new Dictionary<int, float>();
        Dictionary<int, float> m_IKRotationWeights = new Dictionary<int, float>();
        Vector3 m_LookAtPosition;
        float m_LookAtWeight;

        public float speed { get; set; } = 1f;
        public bool applyRootMotion { get; set; }
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }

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
        public void SetInteger(string name, int value) => m_Ints[StringToHash(name)] = value;
        public void SetInteger(int id, int value) => m_Ints[id] = value;
        public int GetInteger(string name) => GetInteger(StringToHash(name));
        public int GetInteger(int id) => m_Ints.TryGetValue(id, out int v) ? v : 0;
        public void SetBool(string name, bool value) => m_Bools[StringToHash(name)] = value;
        public void SetBool(int id, bool value) => m_Bools[id] = value;
        public bool GetBool(string name) => GetBool(StringToHash(name));
        public bool GetBool(int id) => m_Bools.TryGetValue(id, out bool v) && v;
        // A trigger stays set until ResetTrigger (no transition consumes it here); GetBool reads it.
        public void SetTrigger(string name) => SetBool(name, true);
        public void SetTrigger(int id) => SetBool(id, true);
        public void ResetTrigger(string name) => SetBool(name, false);
        public void ResetTrigger(int id) => SetBool(id, false);

        public void Play(string stateName) => Play(stateName, -1, float.NegativeInfinity);
        public void Play(string stateName, int layer) => Play(stateName, layer, float.NegativeInfinity);
        public void Play(string stateName, int layer, float normalizedTime) => Play(StringToHash(stateName), layer, normalizedTime);
        public void Play(int stateNameHash) => Play(stateNameHash, -1, float.NegativeInfinity);
        public void Play(int stateNameHash, int layer) => Play(stateNameHash, layer, float.NegativeInfinity);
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
        public void SetIKRotation(AvatarIKGoal goal, Quaternion goalRotation) => m_IKRotations[(int)goal] = goalRotation;
        public Quaternion GetIKRotation(AvatarIKGoal goal) => m_IKRotations.TryGetValue((int)goal, out Quaternion v) ? v : transform.rotation;
        public void SetIKPositionWeight(AvatarIKGoal goal, float value) => m_IKPositionWeights[(int)goal] = Mathf.Clamp01(value);
        public float GetIKPositionWeight(AvatarIKGoal goal) => m_IKPositionWeights.TryGetValue((int)goal, out float v) ? v : 0f;
        public void SetIKRotationWeight(AvatarIKGoal goal, float value) => m_IKRotationWeights[(int)goal] = Mathf.Clamp01(value);
        public float GetIKRotationWeight(AvatarIKGoal goal) => m_IKRotationWeights.TryGetValue((int)goal, out float v) ? v : 0f;
        public void SetLookAtPosition(Vector3 lookAtPosition) => m_LookAtPosition = lookAtPosition;
        public void SetLookAtWeight(float weight) => m_LookAtWeight = Mathf.Clamp01(weight);
        public void SetLookAtWeight(float weight, float bodyWeight, float headWeight = 1f, float eyesWeight = 0f, float clampWeight = 0.5f) => m_LookAtWeight = Mathf.Clamp01(weight);
        // Host-side reading of the look-at goal (Unity has no getter).
        public float lookAtWeight => m_LookAtWeight;
        public Vector3 lookAtPosition => m_LookAtPosition;
    }
}
