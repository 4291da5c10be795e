/*
 * Tints sprites and meshes from the shadow and light state kept by the base class, using one color
 * made of the shadow-darkened default plus the light, with alpha taken from the light intensity.
 */
using UnityEngine;

public class ColorizableMesh : ColorizableObject
{
    protected PuddleMeshGenerator mPuddle;
    protected MeshFilter[] mMeshFilter;
    private bool mMeshInitialized = false;

    protected override void Start()
    {
        base.Start();
        InitMesh();
    }

    private void InitMesh()
    {
        // The flag lets UpdateColor call this before Start has run without searching the children
        // again.
        if(mMeshInitialized)
        {
            return;
        }

        mMeshInitialized = true;
        mMeshFilter = GetComponentsInChildren<MeshFilter>(true);
        mDefaultColor = Color.white;
        mPuddle = GetComponent<PuddleMeshGenerator>();
    }

    public override void UpdateColor(bool forceUpdate)
    {
        if (this != null)
        {
            InitMesh();
            // For example, a shadow of 0.6 gray with black light gives (0.6, 0.6, 0.6), with alpha
            // set to the intensity.
            Color defaultColor = mDefaultColor * mShadowColor + mLightColor;
            defaultColor.a = mLightIntensity;

            int tagUI = LayerMask.NameToLayer("UI");
            for (int i = 0; i < mRenderer.Length; i++)
            {
                if (mRenderer[i] != null && mRenderer[i].gameObject.layer != tagUI)
                {
                    mRenderer[i].color = defaultColor * mRendererColor[i];
                }
            }

            for (int i = 0; i < mMeshFilter.Length; i++)
            {
                if (mMeshFilter[i] != null && mMeshFilter[i].sharedMesh != null)
                {
                    // This is a copy, so it is assigned back below; a mesh with no vertex colors
                    // gives an empty array and stays unchanged.
                    Color[] sharedMeshColor = mMeshFilter[i].sharedMesh.colors;

                    for (int j = 0; j < sharedMeshColor.Length; j++)
                    {
                        sharedMeshColor[j] = defaultColor;
                    }

                    mMeshFilter[i].sharedMesh.colors = sharedMeshColor;
                }
            }

            if (mPuddle != null)
            {
                mPuddle.SetPuddleColor(defaultColor);
            }
        }
    }
}
