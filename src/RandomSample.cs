using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A player's avatar built from a seed: one sprite per part and a colour. The same seed gives the
/// same avatar on every client.
/// </summary>
public class RandomSample : MonoBehaviour
{
    [Serializable]
    public class Part
    {
        public Image image;
        public Sprite[] choices;
    }

    /// <summary>Drawn in order; a part with no choices stays hidden.</summary>
    public Part[] parts;

    /// <summary>The image that takes the avatar's colour (for example the face or its backdrop).</summary>
    public Image colorTarget;
    public Color[] colors;

    /// <summary>The seed shown now, null when blank.</summary>
    public int? CurrentSeed { get; private set; }

    public void GenerateCharacter(int seed)
    {
        CurrentSeed = seed;
        // Seeded picks from the shared generator; its state is saved and restored so other users of
        // UnityEngine.Random see no change.
        UnityEngine.Random.State savedState = UnityEngine.Random.state;
        UnityEngine.Random.InitState(seed);
        foreach (var part in parts)
        {
            bool hasChoices = part.choices != null && part.choices.Length > 0;
            part.image.sprite = hasChoices ? part.choices[UnityEngine.Random.Range(0, part.choices.Length)] : null;
            part.image.enabled = hasChoices;
        }

        // The colour is drawn last, so a palette added or removed never changes the part picks.
        Color color = colors != null && colors.Length > 0
            ? colors[UnityEngine.Random.Range(0, colors.Length)]
            : new Color(UnityEngine.Random.Range(0.4f, 1f), UnityEngine.Random.Range(0.4f, 1f), UnityEngine.Random.Range(0.4f, 1f), 1f);
        UnityEngine.Random.state = savedState;

        if (colorTarget != null)
        {
            colorTarget.color = color;
            colorTarget.enabled = true;
        }
    }

    /// <summary>
    /// Blanks the avatar (an empty slot or an unknown player).
    /// </summary>
    public void Empty()
    {
        CurrentSeed = null;
        foreach (var part in parts)
        {
            part.image.sprite = null;
            part.image.enabled = false;
        }

        if (colorTarget != null)
        {
            colorTarget.enabled = false;
        }
    }
}
