using System;
using UnityEngine;

/// <summary>
/// The device's native features the game uses: picking an image from the gallery (the profile picture).
/// This machine has no gallery to pick from, so a pick always reports that nothing was picked
/// (no texture, path "Cancelled"), as the picker does when the player cancels.
/// </summary>
public static class NativeToolkit
{
    private const string Cancelled = "Cancelled";

    /// <summary>
    /// Called with the picked image and its path, or with null and "Cancelled".
    /// </summary>
    public static event Action<Texture2D, string> OnImagePicked;

    public static void PickImage()
    {
        Action<Texture2D, string> handler = OnImagePicked;
        if (handler != null)
        {
            handler(null, Cancelled);
        }
    }
}
