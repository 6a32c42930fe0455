// Stand-in for 2D Toolkit's camera (tk2dCamera and its tk2dCameraSettings): the visible world
// area of the Camera on the same object, on the 1920x1080 screen; with no Camera there, an
// orthographic size of 10 (or the one set through CameraSettings) centred on the origin.
using UnityEngine;

public class tk2dCamera : MonoBehaviour
{
    float sizeWithoutCamera = 10f;

    /// <summary>The camera whose settings this one takes: itself, as none is set here.</summary>
    public tk2dCamera InheritConfig => this;

    /// <summary>The camera that holds the settings: itself.</summary>
    public tk2dCamera SettingsRoot => this;

    public tk2dCameraSettings CameraSettings => new tk2dCameraSettings(this);

    internal float OrthographicSize
    {
        get
        {
            var cam = GetComponent<Camera>();
            return cam != null ? cam.orthographicSize : sizeWithoutCamera;
        }
        set
        {
            var cam = GetComponent<Camera>();
            if (cam != null) cam.orthographicSize = value;
            else sizeWithoutCamera = value;
        }
    }

    /// <summary>The visible world area: left, bottom, width and height in world units.</summary>
    public Rect ScreenExtents
    {
        get
        {
            var cam = GetComponent<Camera>();
            Vector3 centre = cam != null ? cam.transform.position : Vector3.zero;
            float height = 2f * OrthographicSize;
            float width = height * Screen.width / Screen.height;
            return new Rect(centre.x - width / 2f, centre.y - height / 2f, width, height);
        }
    }
}

/// <summary>The settings of a tk2dCamera; orthographicSize is its Camera's.</summary>
public class tk2dCameraSettings
{
    readonly tk2dCamera owner;

    internal tk2dCameraSettings(tk2dCamera owner)
    {
        this.owner = owner;
    }

    public float orthographicSize
    {
        get => owner.OrthographicSize;
        set => owner.OrthographicSize = value;
    }
}
