/*
 * Static helpers that read and write native engine structures through raw pointers at fixed float
 * slots or byte offsets, plus a few bridges from native wrappers to managed editor objects. Most
 * helpers change the pointed-to memory in place and return the same pointer, so an init call can
 * be used as an expression. Boxes keep their minimum in floats 0–2 and maximum in 4–6, and
 * rectangles keep theirs in 0–1 and 2–3. The invalid initializers are meant to pair with the
 * expand helpers. Pointer-slot helpers share one rule: the first 32-bit word holds the target, and
 * zero means empty.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Runtime.InteropServices;

internal partial class Module1
{
    /// <summary>
    /// Clears only the first 32-bit word of the string struct and leaves the rest of its memory
    /// untouched.
    /// </summary>
    internal static unsafe VString* InitString(VString* str)
    {
        *(int*)str = 0;
        return str;
    }

    internal static unsafe void OnLoadWorldCallback(ManagedFramework.EditorLoadWorldCallback_cl* callback, IVisCallbackDataObject_cl* pData)
    {
    }

    internal static unsafe void RegisterFirstStaticCleanup()
    {
        _atexit_m((delegate*<void>)(&FirstStaticCleanup));
    }

    internal static unsafe void RegisterSecondStaticCleanup()
    {
        _atexit_m((delegate*<void>)(&SecondStaticCleanup));
    }

    /// <summary>
    /// Draws each visible snap point as a sprite, with its icon colour modulated by iModColor. A
    /// null list draws nothing. Every entry is cast to ShapeSnapPoint, so any other element type
    /// throws InvalidCastException.
    /// </summary>
    internal static void RenderSnapPoints(CSharpFramework.VisionViewBase view, ArrayList pSnapPoints, uint iModColor)
    {
        if (pSnapPoints == null)
            return;

        for (int i = 0; i < pSnapPoints.Count; i++)
        {
            CSharpFramework.View.ShapeSnapPoint snapPoint = (CSharpFramework.View.ShapeSnapPoint)pSnapPoints[i];
            if (snapPoint.Visible)
            {
                uint color = CSharpFramework.VisionColors.Modulate(snapPoint.IconColor, iModColor);
                CSharpFramework.EditorManager.EngineManager.RenderSprite(snapPoint.AbsolutePosition, snapPoint.IconFilename, color, snapPoint.FinalRadius, snapPoint.Radius);
            }
        }
    }

    /// <summary>
    /// Releases the referenced object if the slot is non-zero, but does not clear the slot
    /// afterwards.
    /// </summary>
    internal static unsafe void ReleaseNativePtr(NativeObjectPtr* ptr)
    {
        uint target = *(uint*)ptr;
        if (target != 0u)
            ReleaseNativeObject(target);
    }

    /// <summary>
    /// Replaces the heap-allocated filename at byte offset 196 with a private copy of szNewString.
    /// A null or empty string stores null instead. The old buffer is freed only after the copy is
    /// made, so a caller may pass the surface's current filename as szNewString.
    /// </summary>
    internal static unsafe void SetSurfaceTextureFilename(VisSurface_cl* surface, byte* szNewString)
    {
        byte** fileNameField = (byte**)((byte*)surface + 196);
        byte* oldFileName = *fileNameField;

        if (szNewString != null && *szNewString != 0)
        {
            // Finds the terminator; the do-while is safe because the first byte is already known
            // to be non-zero.
            byte* end = szNewString;
            do
            {
                end++;
            }
            while (*end != 0);

            int length = (int)(end - szNewString);
            // Allocates one extra byte so the copy loop below can write the terminator as well.
            byte* copy = (byte*)VBaseAlloc_rel((uint)(length + 1));
            byte* source = szNewString;
            byte* target = copy;
            byte character;
            do
            {
                character = *source;
                *target = character;
                source++;
                target++;
            }
            while (character != 0);

            *fileNameField = copy;
        }
        else
        {
            *fileNameField = null;
        }

        if (oldFileName != null)
            VBaseDealloc_rel(oldFileName);
    }

    /// <summary>
    /// Linear scan of the resource list embedded at byte offset 12; returns 1 on the first pointer
    /// match and 0 if none match, including when the count is zero.
    /// </summary>
    internal static unsafe int ResourceManagerContains(VResourceManager* manager, VManagedResource* pResource)
    {
        int count = GetResourceCount(manager);
        VResourceList* list = (VResourceList*)((byte*)manager + 12);
        for (int i = 0; i < count; i++)
        {
            if (*(VManagedResource**)GetResourceListEntry(list, i) == pResource)
                return 1;
        }
        return 0;
    }

    /// <summary>
    /// Decrements the 16-bit counter at byte offset 22 of the locked resource. A null resource is
    /// ignored, and there is no check against zero, so a counter of 0 becomes -1.
    /// </summary>
    internal static unsafe void UnlockResource(VResourceLock* resourceLock)
    {
        VManagedResource* resource = *(VManagedResource**)resourceLock;
        if (resource != null)
        {
            short* lockCount = (short*)((byte*)resource + 22);
            *lockCount = (short)(*(ushort*)lockCount - 1);
        }
    }

    /// <summary>
    /// Divides all four plane components by the length of the normal, so the plane keeps the same
    /// points. Example: (0, 3, 4, 10) becomes (0, 0.6, 0.8, 2). A zero normal divides by zero and
    /// fills the plane with infinities or NaN.
    /// </summary>
    internal static unsafe void NormalizePlane(VisPlane_cl* plane)
    {
        float* p = (float*)plane;
        float lengthSquared = p[0] * p[0] + p[1] * p[1] + p[2] * p[2];
        float invLength = 1f / (float)Math.Sqrt(lengthSquared);
        p[0] = p[0] * invLength;
        p[1] = invLength * p[1];
        p[2] = invLength * p[2];
        p[3] = p[3] * invLength;
    }

    /// <summary>
    /// Transforms the vector in place, treating m[0..2], m[3..5] and m[6..8] as the rows. The
    /// components are cached first so each new value is built from the original x, y and z.
    /// Example: the identity leaves (1, 2, 3) unchanged.
    /// </summary>
    internal static unsafe VisVector_cl* MultiplyVectorByMatrix(VisVector_cl* vector, VisMatrix3x3_cl* matrix)
    {
        float* v = (float*)vector;
        float* m = (float*)matrix;
        float x = v[0];
        float y = v[1];
        float z = v[2];
        v[0] = m[2] * z + m[1] * y + m[0] * x;
        v[1] = m[5] * z + m[4] * y + m[3] * x;
        v[2] = m[8] * z + m[7] * y + m[6] * x;
        return vector;
    }

    /// <summary>
    /// Sets only the listed float slots, giving 1 in slots 9 and 19 and 0 in the others, then
    /// zeroes the first 32-bit word. All other slots keep their previous contents.
    /// </summary>
    internal static unsafe VisTraceLineInfo_t* InitTraceLineInfo(VisTraceLineInfo_t* info)
    {
        float* f = (float*)info;
        f[8] = 0f;
        f[7] = 0f;
        f[6] = 0f;
        f[9] = 1f;
        f[12] = 0f;
        f[13] = 0f;
        f[14] = 0f;
        f[15] = 0f;
        f[18] = 0f;
        f[17] = 0f;
        f[16] = 0f;
        f[19] = 1f;
        f[21] = 0f;
        f[20] = 0f;
        *(int*)info = 0;
        return info;
    }

    /// <summary>
    /// Grows the box so it contains pos, leaving the w slots 3 and 7 untouched. Applied to a box
    /// from SetBoxInvalid, the first point yields a zero-size box at that point.
    /// </summary>
    internal static unsafe void ExpandBoxToPoint(VisBoundingBox_cl* box, VisVector_cl* pos)
    {
        float* b = (float*)box;
        float* p = (float*)pos;
        b[0] = b[0] < p[0] ? b[0] : p[0];
        b[1] = b[1] < p[1] ? b[1] : p[1];
        b[2] = b[2] < p[2] ? b[2] : p[2];
        b[4] = b[4] > p[0] ? b[4] : p[0];
        b[5] = b[5] > p[1] ? b[5] : p[1];
        b[6] = b[6] > p[2] ? b[6] : p[2];
    }

    /// <summary>
    /// The box counts as valid when max is at least min on every axis, so a zero-size box is valid
    /// and a box from SetBoxInvalid is not.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsBoxValid(VisBoundingBox_cl* box)
    {
        float* b = (float*)box;
        return b[4] >= b[0] && b[5] >= b[1] && b[6] >= b[2];
    }

    /// <summary>
    /// Sets min to float.MaxValue and max to float.MinValue, so any point passed to
    /// ExpandBoxToPoint replaces both corners.
    /// </summary>
    internal static unsafe VisBoundingBox_cl* SetBoxInvalid(VisBoundingBox_cl* box)
    {
        float* b = (float*)box;
        b[0] = float.MaxValue;
        b[1] = float.MaxValue;
        b[2] = float.MaxValue;
        b[3] = 1f;
        b[4] = float.MinValue;
        b[5] = float.MinValue;
        b[6] = float.MinValue;
        b[7] = 1f;
        return box;
    }

    /// <summary>
    /// Copies all eight floats, including the w slots.
    /// </summary>
    internal static unsafe VisBoundingBox_cl* CopyBox(VisBoundingBox_cl* box, VisBoundingBox_cl* other)
    {
        float* target = (float*)box;
        float* source = (float*)other;
        for (int i = 0; i < 8; i++)
            target[i] = source[i];
        return box;
    }

    /// <summary>
    /// Writes the corners into the min and max slots and sets both w slots to 1.
    /// </summary>
    internal static unsafe VisBoundingBox_cl* InitBox(VisBoundingBox_cl* box, float fMinX, float fMinY, float fMinZ, float fMaxX, float fMaxY, float fMaxZ)
    {
        float* b = (float*)box;
        b[3] = 1f;
        b[6] = 0f;
        b[5] = 0f;
        b[4] = 0f;
        b[7] = 1f;
        b[0] = fMinX;
        b[1] = fMinY;
        b[2] = fMinZ;
        b[4] = fMaxX;
        b[5] = fMaxY;
        b[6] = fMaxZ;
        return box;
    }

    internal static unsafe int UnregisterCallback(IVisCallbackHandler_cl* handler, VCallback* pCallback)
    {
        return 0;
    }

    /// <summary>
    /// Computes vector minus vec into result and sets its w to 1. The differences are held in
    /// locals first, so result may be the same memory as either input.
    /// </summary>
    internal static unsafe VisVector_cl* SubtractVectors(VisVector_cl* vector, VisVector_cl* result, VisVector_cl* vec)
    {
        float* a = (float*)vector;
        float* b = (float*)vec;
        float* r = (float*)result;
        float x = a[0] - b[0];
        float y = a[1] - b[1];
        float z = a[2] - b[2];
        r[0] = x;
        r[1] = y;
        r[2] = z;
        r[3] = 1f;
        return result;
    }

    /// <summary>
    /// FreeBlock, FreeArrayBlock and delete all hand the pointer to the same deallocator.
    /// </summary>
    internal static unsafe void FreeBlock(void* ptr)
    {
        VBaseDealloc_rel(ptr);
    }

    internal static unsafe void FreeArrayBlock(void* ptr)
    {
        VBaseDealloc_rel(ptr);
    }

    /// <summary>
    /// Euclidean length of x, y and z only; w is ignored.
    /// </summary>
    internal static unsafe float VectorLength(VisVector_cl* vector)
    {
        float* v = (float*)vector;
        float lengthSquared = v[0] * v[0] + v[1] * v[1] + v[2] * v[2];
        return (float)Math.Sqrt(lengthSquared);
    }

    internal static unsafe void delete(void* ptr)
    {
        VBaseDealloc_rel(ptr);
    }

    internal static unsafe VisMatrix3x3_cl* InitMatrix3x3Identity(VisMatrix3x3_cl* matrix)
    {
        float* m = (float*)matrix;
        m[0] = 1f;
        m[1] = 0f;
        m[2] = 0f;
        m[3] = 0f;
        m[4] = 1f;
        m[5] = 0f;
        m[6] = 0f;
        m[7] = 0f;
        m[8] = 1f;
        return matrix;
    }

    /// <summary>
    /// Grows the rectangle so it contains the point; pair it with InitRectInvalid so the first
    /// point sets both corners.
    /// </summary>
    internal static unsafe void ExpandRect(VRectanglef* rect, VVertex2f* p)
    {
        float* r = (float*)rect;
        float* point = (float*)p;
        if (r[0] > point[0])
            r[0] = point[0];
        if (r[1] > point[1])
            r[1] = point[1];
        if (r[2] < point[0])
            r[2] = point[0];
        if (r[3] < point[1])
            r[3] = point[1];
    }

    /// <summary>
    /// Leaves min at float.MaxValue and max at float.MinValue, so the rectangle starts out empty
    /// for ExpandRect.
    /// </summary>
    internal static unsafe VRectanglef* InitRectInvalid(VRectanglef* rect)
    {
        float* r = (float*)rect;
        r[3] = 0f;
        r[2] = 0f;
        r[2] = float.MinValue;
        r[3] = float.MinValue;
        r[0] = float.MaxValue;
        r[1] = float.MaxValue;
        return rect;
    }

    /// <summary>
    /// Writes 0 to the first short and -1 to the shorts at offsets 2, 4, 6 and 40. It also fills
    /// the 16 shorts at offsets 8–39 with -1, zeroes the int at offset 44 and the byte at 43, and
    /// sets the byte at 42 to 255.
    /// </summary>
    internal static unsafe void ResetVertexDescriptor(VisMBVertexDescriptor_t* descriptor)
    {
        byte* d = (byte*)descriptor;
        *(short*)d = 0;
        *(short*)(d + 40) = -1;
        *(short*)(d + 6) = -1;
        *(short*)(d + 4) = -1;
        *(short*)(d + 2) = -1;
        short* texCoordSets = (short*)(d + 8);
        for (int i = 0; i < 16; i++)
            texCoordSets[i] = -1;
        *(int*)(d + 44) = 0;
        *(sbyte*)(d + 43) = 0;
        *(sbyte*)(d + 42) = unchecked((sbyte)255);
    }

    internal static unsafe void ResetPreviewRenderLoop(ManagedFramework.VResourcePreviewRenderloop* renderLoop)
    {
        ResetRenderLoop((VisionRenderLoop_cl*)renderLoop);
    }

    /// <summary>
    /// Returns 1 when the byte at offset 12 is non-zero and 0 otherwise.
    /// </summary>
    internal static unsafe int IsPreviewRenderingFinished(ManagedFramework.IVResourcePreviewBase* preview)
    {
        return *((byte*)preview + 12) == 0 ? 0 : 1;
    }

    /// <summary>
    /// Adds 60 times fTimeDiff to the rotation at byte offset 16 and wraps the result with a
    /// floating remainder. Example: 350 + 0.5 × 60 = 380, which becomes 20. Negative totals keep
    /// their sign. Returns 0 without changing anything when thumbnail mesh rotation is off.
    /// </summary>
    internal static unsafe int AdvanceModelPreviewRotation(ManagedFramework.VModelResourcePreview* preview, float fTimeDiff)
    {
        if (!CSharpFramework.EditorManager.Settings.ThumbnailsRotateMeshes)
            return 0;

        float* rotation = (float*)((byte*)preview + 16);
        float newRotation = fTimeDiff * 60f + *rotation;
        *rotation = (float)(newRotation % 360d);
        return 1;
    }

    /// <summary>
    /// Same update as AdvanceModelPreviewRotation, but on the rotation at byte offset 24.
    /// </summary>
    internal static unsafe int AdvanceStaticMeshPreviewRotation(ManagedFramework.VStaticMeshResourcePreview* preview, float fTimeDiff)
    {
        if (!CSharpFramework.EditorManager.Settings.ThumbnailsRotateMeshes)
            return 0;

        float* rotation = (float*)((byte*)preview + 24);
        float newRotation = fTimeDiff * 60f + *rotation;
        *rotation = (float)(newRotation % 360d);
        return 1;
    }

    /// <summary>
    /// Writes 2 at offset 0 and 256 into the ints at offsets 4 and 8, and zeroes the other ints and
    /// bytes up to offset 27.
    /// </summary>
    internal static unsafe VisRenderableTextureConfig_t* InitRenderableTextureConfig(VisRenderableTextureConfig_t* config)
    {
        byte* c = (byte*)config;
        *(int*)c = 2;
        *(int*)(c + 8) = 256;
        *(int*)(c + 4) = 256;
        *(int*)(c + 12) = 0;
        *(int*)(c + 16) = 0;
        *(sbyte*)(c + 25) = 0;
        *(sbyte*)(c + 26) = 0;
        *(sbyte*)(c + 27) = 0;
        *(int*)(c + 20) = 0;
        *(sbyte*)(c + 24) = 0;
        return config;
    }

    /// <summary>
    /// Copies other's texture into ptr with reference counting. Nothing happens when both already
    /// hold the same texture. Otherwise the new texture's count at offset 4 is raised before the
    /// old one is released, and then the slot is overwritten.
    /// </summary>
    internal static unsafe TexturePtr* AssignTexturePtr(TexturePtr* ptr, TexturePtr* other)
    {
        VTextureObject* texture = *(VTextureObject**)other;
        if (*(VTextureObject**)ptr != texture)
        {
            if (texture != null)
                *(int*)((byte*)texture + 4) += 1;
            uint previous = *(uint*)ptr;
            if (previous != 0u)
                ReleaseReference(previous);
            *(VTextureObject**)ptr = texture;
        }
        return ptr;
    }

    internal static unsafe VisMatrix4x4_cl* InitMatrix4x4Identity(VisMatrix4x4_cl* matrix)
    {
        float* m = (float*)matrix;
        m[0] = 1f;
        m[1] = 0f;
        m[2] = 0f;
        m[3] = 0f;
        m[4] = 0f;
        m[5] = 1f;
        m[6] = 0f;
        m[7] = 0f;
        m[8] = 0f;
        m[9] = 0f;
        m[10] = 1f;
        m[11] = 0f;
        m[12] = 0f;
        m[13] = 0f;
        m[14] = 0f;
        m[15] = 1f;
        return matrix;
    }

    /// <summary>
    /// Returns the largest absolute value among the six min and max coordinates. Example: min (-5,
    /// 1, 2) and max (3, 4, 1) give 5. Because of the negated comparison, any NaN coordinate
    /// replaces the running value.
    /// </summary>
    internal static unsafe float LargestBoxCoordinate(VisBoundingBox_cl* box)
    {
        float* b = (float*)box;
        float largest = Math.Abs(b[4]);
        float value;

        value = Math.Abs(b[5]);
        if (!(largest > value))
            largest = value;
        value = Math.Abs(b[6]);
        if (!(largest > value))
            largest = value;
        value = Math.Abs(b[0]);
        if (!(largest > value))
            largest = value;
        value = Math.Abs(b[1]);
        if (!(largest > value))
            largest = value;
        value = Math.Abs(b[2]);
        if (!(largest > value))
            largest = value;

        return largest;
    }

    /// <summary>
    /// Same reference-counted assignment as the overload above, taking the texture pointer
    /// directly; a null pPtr just releases the old texture.
    /// </summary>
    internal static unsafe TexturePtr* AssignTexturePtr(TexturePtr* ptr, VTextureObject* pPtr)
    {
        if (*(VTextureObject**)ptr != pPtr)
        {
            if (pPtr != null)
                *(int*)((byte*)pPtr + 4) += 1;
            uint previous = *(uint*)ptr;
            if (previous != 0u)
                ReleaseReference(previous);
            *(VTextureObject**)ptr = pPtr;
        }
        return ptr;
    }

    /// <summary>
    /// Releases the held texture if any, without clearing the slot.
    /// </summary>
    internal static unsafe void ReleaseTexturePtr(TexturePtr* ptr)
    {
        uint texture = *(uint*)ptr;
        if (texture != 0u)
            ReleaseReference(texture);
    }

    internal static unsafe TexturePtr* InitTexturePtr(TexturePtr* ptr)
    {
        *(int*)ptr = 0;
        return ptr;
    }

    /// <summary>
    /// Grows the rectangle to contain both corners of other, one corner at a time, with the same
    /// per-axis tests as the point overload.
    /// </summary>
    internal static unsafe void ExpandRect(VRectanglef* rect, VRectanglef* other)
    {
        float* r = (float*)rect;
        float* o = (float*)other;
        if (r[0] > o[0])
            r[0] = o[0];
        if (r[1] > o[1])
            r[1] = o[1];
        if (r[2] < o[0])
            r[2] = o[0];
        if (r[3] < o[1])
            r[3] = o[1];
        if (r[0] > o[2])
            r[0] = o[2];
        if (r[1] > o[3])
            r[1] = o[3];
        if (r[2] < o[2])
            r[2] = o[2];
        if (r[3] < o[3])
            r[3] = o[3];
    }

    /// <summary>
    /// Shifts both corners by the same x and y, which moves the rectangle without changing its
    /// size.
    /// </summary>
    internal static unsafe VRectanglef* OffsetRect(VRectanglef* rect, VVertex2f* rhs)
    {
        float* r = (float*)rect;
        float* offset = (float*)rhs;
        r[0] = offset[0] + r[0];
        r[1] = r[1] + offset[1];
        r[2] = r[2] + offset[0];
        r[3] = offset[1] + r[3];
        return rect;
    }

    /// <summary>
    /// Returns true when the byte at offset 84 is zero, or when the int at offset 88 is 1, 2 or 3;
    /// any other value gives false.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IsScenePlaying(VisEditorManager_cl* editorManager)
    {
        byte* manager = (byte*)editorManager;
        if (*(manager + 84) == 0)
            return true;

        int mode = *(int*)(manager + 88);
        switch (mode)
        {
            case 1:
            case 2:
            case 3:
                return true;
        }
        return false;
    }

    /// <summary>
    /// Releases the referenced object if present; the slot keeps its old value.
    /// </summary>
    internal static unsafe void ReleaseRefPtr(RefCountedPtr* ptr)
    {
        uint target = *(uint*)ptr;
        if (target != 0u)
            ReleaseReference(target);
    }

    /// <summary>
    /// The int at offset 4 of the wrapper is turned back into a GCHandle to a managed console. The
    /// message is copied from its null-terminated bytes, and it is dropped if the handle's target
    /// is null. The three methods below follow the same pattern.
    /// </summary>
    internal static unsafe void LogPrintError(LogWrapper* logger, byte* szMessage)
    {
        GCHandle handle = (GCHandle)new IntPtr(*(int*)((byte*)logger + 4));
        if (handle.Target != null)
            ((CSharpFramework.View.IEditorConsole)handle.Target).PrintError(new string((sbyte*)szMessage));
    }

    internal static unsafe void LogPrintWarning(LogWrapper* logger, byte* szMessage)
    {
        GCHandle handle = (GCHandle)new IntPtr(*(int*)((byte*)logger + 4));
        if (handle.Target != null)
            ((CSharpFramework.View.IEditorConsole)handle.Target).PrintWarning(new string((sbyte*)szMessage));
    }

    internal static unsafe void LogPrint(LogWrapper* logger, byte* szMessage)
    {
        GCHandle handle = (GCHandle)new IntPtr(*(int*)((byte*)logger + 4));
        if (handle.Target != null)
            ((CSharpFramework.View.IEditorConsole)handle.Target).Print(new string((sbyte*)szMessage));
    }

    internal static unsafe void LogParseMessage(LogWrapper* logger, byte* szMessage)
    {
        GCHandle handle = (GCHandle)new IntPtr(*(int*)((byte*)logger + 4));
        if (handle.Target != null)
            ((CSharpFramework.View.IEditorConsole)handle.Target).ParseMessage(new string((sbyte*)szMessage));
    }

    /// <summary>
    /// Frees the GCHandle stored in the root and zeroes the slot, so the slot reads as empty and is
    /// not freed twice through this path.
    /// </summary>
    [DebuggerStepThrough]
    internal static unsafe void FreeGCRoot(GCRootHandle* root)
    {
        GCHandle handle = (GCHandle)new IntPtr(*(int*)root);
        handle.Free();
        *(int*)root = 0;
    }

    /// <summary>
    /// Builds a rotation matrix for fAngle in degrees about dir, converting degrees to radians
    /// first. An axis length of 0.0001 or less gives the identity and returns 0. Example: axis (0,
    /// 0, 2) at 90° normalizes to z = 1, with cos 0 and sin 1, so m[1] = -1 and m[3] = 1.
    /// </summary>
    internal static unsafe int SetRotationFromAxisAngle(VisMatrix3x3_cl* matrix, VisVector_cl* dir, float fAngle)
    {
        fAngle = fAngle * 0.017453292f;
        double sin = (float)Math.Sin(fAngle);
        double cos = (float)Math.Cos(fAngle);

        float* axis = (float*)dir;
        float* m = (float*)matrix;
        float lengthSquared = axis[0] * axis[0] + axis[1] * axis[1] + axis[2] * axis[2];
        double length = (float)Math.Sqrt(lengthSquared);
        if (length <= 0.0001)
        {
            m[0] = 1f;
            m[1] = 0f;
            m[2] = 0f;
            m[3] = 0f;
            m[4] = 1f;
            m[5] = 0f;
            m[6] = 0f;
            m[7] = 0f;
            m[8] = 1f;
            return 0;
        }

        // The axis is normalized here, so callers need not pass a unit vector.
        double invLength = 1d / length;
        double x = axis[0] * invLength;
        double y = axis[1] * invLength;
        double z = axis[2] * invLength;
        double oneMinusCos = 1d - cos;
        double xy = oneMinusCos * (y * x);
        double xz = oneMinusCos * (z * x);
        double yz = oneMinusCos * (z * y);
        double xSin = x * sin;
        double ySin = y * sin;
        double zSin = z * sin;

        m[0] = (float)(x * x * oneMinusCos + cos);
        m[1] = (float)(xy - zSin);
        m[2] = (float)(xz + ySin);
        m[3] = (float)(xy + zSin);
        m[4] = (float)(y * y * oneMinusCos + cos);
        m[5] = (float)(yz - xSin);
        m[6] = (float)(xz - ySin);
        m[7] = (float)(yz + xSin);
        m[8] = (float)(z * z * oneMinusCos + cos);
        return 1;
    }

    /// <summary>
    /// Writes the cross product of vector and orthVec into result with w set to 0. result must not
    /// be the same memory as either input, because r[0] is written before a[0] and b[0] are read
    /// for the later components.
    /// </summary>
    internal static unsafe VisVector_cl* CrossProduct(VisVector_cl* vector, VisVector_cl* result, VisVector_cl* orthVec)
    {
        float* a = (float*)vector;
        float* b = (float*)orthVec;
        float* r = (float*)result;
        r[0] = a[1] * b[2] - b[1] * a[2];
        r[1] = b[0] * a[2] - a[0] * b[2];
        r[2] = b[1] * a[0] - a[1] * b[0];
        r[3] = 0f;
        return result;
    }

    /// <summary>
    /// Exchanges the alpha, red, green and blue curves at offsets 104, 8, 40 and 72 of the native
    /// curve block, then rebuilds the lookup once after all four are done.
    /// </summary>
    internal static unsafe void ExchangeColorCurveData(ColorCurvePtr* nativeCurve, CSharpFramework.BaseTypes.ColorCurves managedCurve)
    {
        int curves = *(int*)nativeCurve;
        ExchangeCurveData(curves + 104, managedCurve.ColorCurveA);
        ExchangeCurveData(curves + 8, managedCurve.ColorCurveR);
        ExchangeCurveData(curves + 40, managedCurve.ColorCurveG);
        ExchangeCurveData(curves + 72, managedCurve.ColorCurveB);
        UpdateColorCurveLookup(curves, 24);
    }

    /// <summary>
    /// Normalizes in place and leaves a zero vector unchanged. Components that are exactly zero are
    /// skipped, which gives the same result as dividing them.
    /// </summary>
    internal static unsafe void NormalizeVector(VisVector_cl* vector)
    {
        float* v = (float*)vector;
        float lengthSquared = v[0] * v[0] + v[1] * v[1] + v[2] * v[2];
        float length = (float)Math.Sqrt(lengthSquared);
        if (length != 0f)
        {
            if (v[0] != 0f)
                v[0] = v[0] / length;
            if (v[1] != 0f)
                v[1] = v[1] / length;
            if (v[2] != 0f)
                v[2] = v[2] / length;
        }
    }

    /// <summary>
    /// Converts a quaternion stored as x, y, z, w into a 3×3 matrix. The formula assumes unit
    /// length, so a non-unit quaternion also scales the matrix. Example: (0, 0, 0, 1) gives the
    /// identity.
    /// </summary>
    internal static unsafe void QuaternionToMatrix(VisQuaternion_cl* quaternion, VisMatrix3x3_cl* matrix)
    {
        float* q = (float*)quaternion;
        float* m = (float*)matrix;
        float xx = q[0] * q[0] * 2f;
        float yy = q[1] * q[1] * 2f;
        float zz = q[2] * q[2] * 2f;
        float xy = q[0] * q[1] * 2f;
        float xz = q[2] * q[0] * 2f;
        float yz = q[2] * q[1] * 2f;
        float xw = q[0] * q[3] * 2f;
        float yw = q[3] * q[1] * 2f;
        float zw = q[2] * q[3] * 2f;
        m[0] = 1f - (zz + yy);
        m[1] = zw + xy;
        m[2] = xz - yw;
        m[3] = xy - zw;
        m[4] = 1f - (zz + xx);
        m[5] = xw + yz;
        m[6] = yw + xz;
        m[7] = yz - xw;
        m[8] = 1f - (yy + xx);
    }

    /// <summary>
    /// Normalizes the quaternion and negates x, y and z, which yields the inverse of the unit
    /// quaternion. A zero quaternion is left as it is.
    /// </summary>
    internal static unsafe void InvertQuaternion(VisQuaternion_cl* quaternion)
    {
        float* q = (float*)quaternion;
        float lengthSquared = q[0] * q[0] + q[1] * q[1] + q[2] * q[2] + q[3] * q[3];
        if (lengthSquared != 0f)
        {
            float invLength = 1f / (float)Math.Sqrt(lengthSquared);
            q[0] = -(q[0] * invLength);
            q[1] = -(q[1] * invLength);
            q[2] = -(invLength * q[2]);
            q[3] = invLength * q[3];
        }
    }

    /// <summary>
    /// Writes the product of quaternion and quat into result, with w = aw·bw minus the dot product
    /// of the vector parts. Example: (0, 0, 0, 1) times b gives b. result must not be the same
    /// memory as an input, because r[0] is written before the inputs are fully read.
    /// </summary>
    internal static unsafe VisQuaternion_cl* MultiplyQuaternions(VisQuaternion_cl* quaternion, VisQuaternion_cl* result, VisQuaternion_cl* quat)
    {
        float* a = (float*)quaternion;
        float* b = (float*)quat;
        float* r = (float*)result;
        r[0] = b[2] * a[1] + b[3] * a[0] + a[3] * b[0] - a[2] * b[1];
        r[1] = a[2] * b[0] + a[3] * b[1] + b[3] * a[1] - b[2] * a[0];
        r[2] = b[2] * a[3] + b[3] * a[2] + a[0] * b[1] - b[0] * a[1];
        r[3] = a[3] * b[3] - (b[0] * a[0] + b[2] * a[2] + b[1] * a[1]);
        return result;
    }
}
