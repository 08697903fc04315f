// Stand-in for the engine's typed objects, components and 3D objects. The state that the native
// engine keeps inside its objects is kept here in tables keyed by the object's address.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

public unsafe struct VTypedObject
{
}

/// <summary>
/// A native variable description: name inline, then type, default value, description, category and
/// editor hints as 32-bit string pointers, the enum values (comma separated) and the hint bits.
/// </summary>
[StructLayout(LayoutKind.Explicit, Size = 68)]
public unsafe struct VisVariable_cl
{
    [FieldOffset(0)] public fixed sbyte m_szName[32];
    [FieldOffset(32)] public int m_eType;
    [FieldOffset(36)] public int m_szDefaultValue;
    [FieldOffset(40)] public int m_szDescription;
    [FieldOffset(44)] public int m_szCategory;
    [FieldOffset(48)] public int m_szEditorHints;
    [FieldOffset(52)] public int m_szEnumValues;
    [FieldOffset(64)] public int m_iHints;

    public static VisVariable_cl* Create(string name, int eType, string defaultValue, string description, string category = null, string editorHints = null, int iHints = 0, string enumValues = null)
    {
        VisVariable_cl* pVar = NativeHeap.New<VisVariable_cl>();
        byte[] bytes = System.Text.Encoding.ASCII.GetBytes(name);
        for (int i = 0; i < bytes.Length && i < 31; i++)
            pVar->m_szName[i] = (sbyte)bytes[i];
        pVar->m_eType = eType;
        pVar->m_szDefaultValue = (int)NativeHeap.NewString(defaultValue);
        pVar->m_szDescription = (int)NativeHeap.NewString(description);
        pVar->m_szCategory = (int)NativeHeap.NewString(category);
        pVar->m_szEditorHints = (int)NativeHeap.NewString(editorHints);
        pVar->m_szEnumValues = (int)NativeHeap.NewString(enumValues);
        pVar->m_iHints = iHints;
        return pVar;
    }

    public string Name
    {
        get { fixed (sbyte* p = m_szName) return new string(p); }
    }
}

/// <summary>
/// An engine object with a type: its variables (described and valued) and its components.
/// </summary>
public unsafe struct VisTypedEngineObject_cl
{
    internal class State
    {
        public string TypeName;
        public List<IntPtr> Variables = new List<IntPtr>();
        public Dictionary<string, string> Values = new Dictionary<string, string>();
        public List<IntPtr> Components = new List<IntPtr>();
    }

    static readonly Dictionary<IntPtr, State> s_States = new Dictionary<IntPtr, State>();

    internal static State Of(void* p)
    {
        State state;
        if (!s_States.TryGetValue((IntPtr)p, out state))
            s_States[(IntPtr)p] = state = new State();
        return state;
    }

    State Self
    {
        get { fixed (VisTypedEngineObject_cl* p = &this) return Of(p); }
    }

    public string TypeName
    {
        get { return Self.TypeName; }
    }

    public VisVariable_cl* GetVariable(string name)
    {
        foreach (IntPtr pVar in Self.Variables)
            if (((VisVariable_cl*)pVar)->Name == name)
                return (VisVariable_cl*)pVar;
        return null;
    }

    /// <summary>
    /// Sets a described variable from its string; false for a variable the type does not have.
    /// </summary>
    public bool SetVariable(string name, string value)
    {
        if (GetVariable(name) == null)
            return false;
        Self.Values[name] = value;
        return true;
    }

    public string GetVariableValue(string name)
    {
        string value;
        return Self.Values.TryGetValue(name, out value) ? value : null;
    }

    public int ComponentCount
    {
        get { return Self.Components.Count; }
    }

    public IVObjectComponent* GetComponent(int i)
    {
        return (IVObjectComponent*)Self.Components[i];
    }

    public void AddComponent(IVObjectComponent* pComponent)
    {
        Self.Components.Add((IntPtr)pComponent);
        fixed (VisTypedEngineObject_cl* p = &this) pComponent->m_pOwner = p;
    }

    public void RemoveComponent(IVObjectComponent* pComponent)
    {
        Self.Components.Remove((IntPtr)pComponent);
        pComponent->m_pOwner = null;
    }
}

/// <summary>
/// A component that the engine creates by type name. Its ID (offset 68) stands for its type name
/// in the engine's string table.
/// </summary>
[StructLayout(LayoutKind.Explicit, Size = 80)]
public unsafe struct IVObjectComponent
{
    [FieldOffset(68)] public int m_iComponentID;
    [FieldOffset(72)] public VisTypedEngineObject_cl* m_pOwner;

    static readonly Dictionary<string, VisVariable_cl*[]> s_Types = new Dictionary<string, VisVariable_cl*[]>();
    static readonly List<IntPtr> s_IDStrings = new List<IntPtr>();

    /// <summary>
    /// Makes a component type known to the engine with its variables.
    /// </summary>
    public static void RegisterType(string typeName, params IntPtr[] variables)
    {
        VisVariable_cl*[] vars = new VisVariable_cl*[variables.Length];
        for (int i = 0; i < vars.Length; i++)
            vars[i] = (VisVariable_cl*)variables[i];
        s_Types[typeName] = vars;
    }

    /// <summary>
    /// A new component of a registered type with its variables at their defaults; null otherwise.
    /// </summary>
    public static IVObjectComponent* Create(string typeName)
    {
        VisVariable_cl*[] vars;
        if (typeName == null || !s_Types.TryGetValue(typeName, out vars))
            return null;
        IVObjectComponent* pComponent = NativeHeap.New<IVObjectComponent>();
        pComponent->m_iComponentID = RegisterIDString(typeName);
        VisTypedEngineObject_cl.State state = VisTypedEngineObject_cl.Of(pComponent);
        state.TypeName = typeName;
        foreach (VisVariable_cl* pVar in vars)
        {
            state.Variables.Add((IntPtr)pVar);
            state.Values[pVar->Name] = new string((sbyte*)pVar->m_szDefaultValue);
        }
        return pComponent;
    }

    public static int RegisterIDString(string s)
    {
        for (int i = 0; i < s_IDStrings.Count; i++)
            if (new string((sbyte*)s_IDStrings[i]) == s)
                return i + 1;
        s_IDStrings.Add((IntPtr)NativeHeap.NewString(s));
        return s_IDStrings.Count;
    }

    public static sbyte* GetIDString(int iID)
    {
        return iID > 0 && iID <= s_IDStrings.Count ? (sbyte*)s_IDStrings[iID - 1] : null;
    }

    /// <summary>
    /// An object takes one component of each type: a second one is refused with the reason.
    /// </summary>
    public bool CanAttachToObject(VisTypedEngineObject_cl* pObject, out string sReason)
    {
        fixed (IVObjectComponent* self = &this)
        {
            string typeName = VisTypedEngineObject_cl.Of(self).TypeName;
            for (int i = 0; i < pObject->ComponentCount; i++)
            {
                if (pObject->GetComponent(i) != self && VisTypedEngineObject_cl.Of(pObject->GetComponent(i)).TypeName == typeName)
                {
                    sReason = "Component of type '" + typeName + "' is already attached to this object";
                    return false;
                }
            }
        }
        sReason = null;
        return true;
    }
}

/// <summary>
/// The components of a 3D object; it stands at the object's own address.
/// </summary>
public unsafe struct VObjectComponentCollection
{
    public int Count
    {
        get { fixed (VObjectComponentCollection* p = &this) return ((VisTypedEngineObject_cl*)p)->ComponentCount; }
    }

    public IVObjectComponent* GetAt(int i)
    {
        fixed (VObjectComponentCollection* p = &this) return ((VisTypedEngineObject_cl*)p)->GetComponent(i);
    }
}

public unsafe struct VisObject3D_cl
{
    public ulong m_iUniqueID;
    public float m_fPosX, m_fPosY, m_fPosZ;
    public VisObject3D_cl* m_pParent;
    public int m_iVisibilityUpdates;

    public static VisObject3D_cl* Create(string typeName)
    {
        VisObject3D_cl* pObj = NativeHeap.New<VisObject3D_cl>();
        VisTypedEngineObject_cl.Of(pObj).TypeName = typeName;
        return pObj;
    }

    public void SetPosition(float x, float y, float z)
    {
        m_fPosX = x;
        m_fPosY = y;
        m_fPosZ = z;
    }

    public VisObject3D_cl* GetParent()
    {
        return m_pParent;
    }

    public static void OnAttachToParent_Makro(VisObject3D_cl* pChild, VisObject3D_cl* pParent)
    {
        pChild->m_pParent = pParent;
    }

    public static void OnDetachFromParent_Makro(VisObject3D_cl* pChild)
    {
        pChild->m_pParent = null;
    }

    public VObjectComponentCollection* GetComponentCollection()
    {
        fixed (VisObject3D_cl* p = &this) return (VObjectComponentCollection*)p;
    }

    public void ReComputeVisibility()
    {
        m_iVisibilityUpdates++;
    }
}
