/*
 * Sizes a background quad to fill the tk2d camera view and swaps its texture by scene. On Start, a
 * coroutine waits until the screen is in landscape. It then scales the quad to cover the camera
 * extents while keeping the texture's aspect ratio, and raises the orthographic size on screens
 * less wide than 16:9. ChangeBG picks the main texture, or a random play texture from those
 * unlocked by the current package.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Data;
using UnityEngine;

[ RequireComponent( typeof( Renderer ) ) ]
public class CustomStretcher : SingletonMonoBehaviour< CustomStretcher >
{
	[ SerializeField ] private Texture mainTexture;
	[ SerializeField ] private Texture[] playTexture;

	public tk2dCamera cam;

	private Renderer renderer;

	public void ChangeBG( string sceneName )
	{
		if ( sceneName.Equals( "main" ) )
		{
			renderer.material.SetTexture( "_MainTex", mainTexture );
			return;
		}
		else if ( sceneName.Equals( "package" ) )
		{
			renderer.material.SetTexture( "_MainTex", mainTexture );
			return;

		}
		else if ( sceneName.Equals( "play" ) )
		{
			// The index is zero-based, so package 0 allows only the first texture; for example,
			// index 4 with 3 textures gives 5, clamped to 3, so Range picks 0 to 2.
			var currpackageNumber = DataContainer< Root >.Data.gameData.record.currentPackageIndex + 1;
			if ( currpackageNumber > this.playTexture.Length )
			{
				currpackageNumber = this.playTexture.Length;
			}

			renderer.material.SetTexture( "_MainTex", this.playTexture[ UnityEngine.Random.Range( 0, currpackageNumber ) ] );
		}
		else
		{
			renderer.material.SetTexture( "_MainTex", mainTexture );
		}
	}

	private void Awake()
	{
		renderer = GetComponent<Renderer>();
	}

	private void Start()
	{
		StartCoroutine( CoStretchScale() );
	}

	private void StretchScale()
	{
		var texture = renderer.sharedMaterial.mainTexture;
		var extents = cam.ScreenExtents;

		var imageRatio = ( float ) texture.width / texture.height;
		var screenRatio = extents.width / extents.height;
		// The quad matches the tighter dimension and lets the other overflow, so no screen edge is
		// left uncovered.
		if ( imageRatio > screenRatio )
		{
			transform.localScale = new Vector3( extents.height * imageRatio, extents.height, 1 );
		}
		else
		{
			transform.localScale = new Vector3( extents.width, extents.width / imageRatio, 1 );
		}

		// A 16:9 screen gives exactly 10; a 1024x768 screen gives 768/64/9*10, about 13.33.
		cam.SettingsRoot.CameraSettings.orthographicSize = ( Screen.height / ( Screen.width / 16f ) ) / 9f * 10f;

		if ( cam.SettingsRoot.CameraSettings.orthographicSize <= 10f )
			cam.SettingsRoot.CameraSettings.orthographicSize = 10f;

		// The scale grows with the orthographic size so the quad still fills the enlarged view.
		transform.localScale *= this.cam.SettingsRoot.CameraSettings.orthographicSize / 10f;
	}

	IEnumerator CoStretchScale()
	{
		// The extents are only measured once the screen is landscape, checked again after each
		// frame.
		var isDone = Screen.orientation == ScreenOrientation.LandscapeLeft || Screen.orientation == ScreenOrientation.LandscapeRight;
		while ( !isDone )
		{
			yield return new WaitForEndOfFrame();
			isDone = Screen.orientation == ScreenOrientation.LandscapeLeft || Screen.orientation == ScreenOrientation.LandscapeRight;
		}

		StretchScale();
	}
}
