// Stand-in for the drawing asset TeldaVel.DrawingAndColoring.Logic (GameManager, Tool, ThicknessSize,
// ColorManager, UIEvents; called members only, plus DrawStroke for the host and tests to draw).
using UnityEngine;

namespace TeldaVel.DrawingAndColoring.Logic
{
    /// <summary>
    /// Holds the current tool and thickness and the player's strokes: LineRenderers under
    /// <see cref="shapesContainer"/>.
    /// </summary>
    [DisallowMultipleComponent]
    public class GameManager : MonoBehaviour
    {
        public static GameManager instance;

        /// <summary>Parent of the player's drawn strokes.</summary>
        public Transform shapesContainer;
        public ColorManager colorManager;
        public Tool currentTool;
        public ThicknessSize currentThickness;

        private void Awake()
        {
            instance = this;
        }

        private void OnDestroy()
        {
            if (instance == this)
            {
                instance = null;
            }
        }

        /// <summary>
        /// Removes the player's strokes. They are deactivated at once (so lookups of active lines no
        /// longer see them) and destroyed at the end of the frame.
        /// </summary>
        public void CleanCurrentShapeScreen()
        {
            foreach (LineRenderer line in shapesContainer.GetComponentsInChildren<LineRenderer>(true))
            {
                line.gameObject.SetActive(false);
                Destroy(line.gameObject);
            }
        }

        /// <summary>
        /// Draws one stroke as the player's finger would: a LineRenderer under the shapes container
        /// with the current tool's material, the current thickness and the current colour, through
        /// <paramref name="points"/> (local coordinates, -5..5 on x and y).
        /// </summary>
        public LineRenderer DrawStroke(params Vector3[] points)
        {
            var go = new GameObject("Line");
            go.transform.SetParent(shapesContainer, false);
            var line = go.AddComponent<LineRenderer>();
            line.useWorldSpace = false;
            line.sharedMaterial = currentTool.material;
            // Before a thickness is picked, strokes are 0.1 wide.
            line.startWidth = line.endWidth = currentThickness != null ? currentThickness.value : 0.1f;
            line.startColor = line.endColor = colorManager.CurrentColor.Evaluate(0f);
            line.positionCount = points.Length;
            line.SetPositions(points);
            return line;
        }
    }

    /// <summary>A pen; its strokes use <see cref="material"/>.</summary>
    public class Tool : MonoBehaviour
    {
        public Material material;
    }

    /// <summary>A stroke thickness choice: the line width in drawing units.</summary>
    public class ThicknessSize : MonoBehaviour
    {
        public float value = 0.1f;
    }

    /// <summary>The drawing colour, handed out as a one-colour gradient.</summary>
    public class ColorManager : MonoBehaviour
    {
        [SerializeField] private Color color = Color.black;

        public Gradient CurrentColor
        {
            get
            {
                var gradient = new Gradient();
                gradient.SetKeys(
                    new[] { new GradientColorKey(color, 0f), new GradientColorKey(color, 1f) },
                    new[] { new GradientAlphaKey(color.a, 0f), new GradientAlphaKey(color.a, 1f) });
                return gradient;
            }
        }

        public void SetColor(Color newColor)
        {
            color = newColor;
        }
    }

    /// <summary>What the tool and thickness buttons call; they set the drawing manager's choice.</summary>
    public class UIEvents : MonoBehaviour
    {
        public void ToolClickEvent(Tool tool)
        {
            GameManager.instance.currentTool = tool;
        }

        public void ThicknessSizeEvent(ThicknessSize thicknessSize)
        {
            GameManager.instance.currentThickness = thicknessSize;
        }
    }
}
