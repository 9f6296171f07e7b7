/*
 * A single shared palette of colours for journal income entries, disabled controls and popup
 * texts. The instance is created once, and its colour sets and their fields are public and
 * writable.
 */
using System;
using UnityEngine;

public class ColorPalet
{
    [Serializable]
    public class JournalColorSet
    {
        public Color PositiveIncome = new Color(0.4f, 0.8f, 0.3f);
        public Color NegativeIncome = new Color(0.85f, 0.25f, 0.2f);
        public Color DisabledControl = new Color(0.5f, 0.5f, 0.5f);
    }

    [Serializable]
    public class PopupTextColorSet
    {
        public Color Miss = new Color(0.8f, 0.8f, 0.8f);
        public Color PositiveEffects = new Color(0.4f, 0.9f, 0.4f);
        public Color NegativeEffect = new Color(0.9f, 0.3f, 0.2f);
    }

    private static readonly ColorPalet _instance = new ColorPalet();

    public JournalColorSet JournalColors = new JournalColorSet();
    public PopupTextColorSet PopupTextColors = new PopupTextColorSet();

    public static ColorPalet Instance
    {
        get { return _instance; }
    }
}
