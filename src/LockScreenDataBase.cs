/*
 * Stores each lock-screen image's status in PlayerPrefs under a key made from the lowercased image
 * name, such as lockscreen_dog.
 */
using UnityEngine;

public enum ImageStatus
{
    New,
    Old,
    Hidden
}

public enum LockImage
{
    Fighter,
    Sniper,
    Librarian,
    Dog,
    Rat,
    Mutant
}

public static class LockScreenDataBase
{
    public static ImageStatus GetImageStatus(LockImage image)
    {
        // Images never saved read as New. Status is stored as its int, so reordering ImageStatus
        // changes how saved values read.
        return (ImageStatus) PlayerPrefs.GetInt(CreateKey(image), (int) ImageStatus.New);
    }

    public static void SetImageStatus(LockImage image, ImageStatus status)
    {
        PlayerPrefs.SetInt(CreateKey(image), (int) status);
        PlayerPrefs.Save();
    }

    private static string CreateKey(LockImage image)
    {
        return "lockscreen_" + image.ToString().ToLower();
    }
}
