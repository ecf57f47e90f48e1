/*
 * Turns left mouse or touch input into calls on the core controller. A press that is not over
 * blocked UI raycasts into the scene and reports the hit point. Holding the button reports the
 * drag offset from the press, scaled by screen width. Release calls InputUp.
 */
using UnityEngine;
using TORVEVIK.UnityToolkit;

public class InputController: MonoBehaviour
{
    [SerializeField] private CoreController core;
    [SerializeField] private float maxDirDistScreenRatioWidth;
    [SerializeField] private float xRatio;

    private bool downValid;
    private Vector3 downPos;

    void Update()
    {
        if(Input.GetMouseButtonDown(0) && !UIUtils.IsInputBlocked(Input.mousePosition))
        {
            var screenRay = Camera.main.ScreenPointToRay(Input.mousePosition);

            RaycastHit hit;
            // When nothing is hit within 100 units, hit stays at its default, so InputDown
            // receives the zero vector.
            Physics.Raycast(screenRay, out hit, 100f);
            downPos = Input.mousePosition;
            core.InputDown(hit.point);
            downValid = true;
        }
        else if(Input.GetMouseButton(0) && downValid)
        {
            {
                Vector2 delta = Input.mousePosition - downPos;
                // With a ratio of 0.25 on a 1080-pixel-wide screen, maxDirDist is 270, so a
                // 135-pixel drag to the right gives delta.x 0.5; the result is not clamped.
                float maxDirDist = maxDirDistScreenRatioWidth * Screen.width;
                delta.x /= maxDirDist;
                delta.y /= maxDirDist;
                core.InputMove(delta);
            }
        }
        else if(Input.GetMouseButtonUp(0))
        {
            core.InputUp();
            downValid = false;
        }
    }
}
