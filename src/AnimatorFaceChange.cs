/*
 * Swaps a shared material's main texture to the face texture at the given index.
 */
using UnityEngine;

public class AnimatorFaceChange : MonoBehaviour 
{
	public Material faceMaterial;
	public Texture[] faceTexs;

	public void SetFace(int index)
	{
		faceMaterial.mainTexture = faceTexs[index];
	}
}
