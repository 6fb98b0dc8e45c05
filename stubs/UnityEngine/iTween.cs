// Stand-in for the iTween plug-in: a shake leaves its target turned; GridElement.Normal turns it back.
using UnityEngine;

public class iTween
{
    /// <summary>
    /// Unlike iTween, never turns back.
    /// </summary>
    public static void ShakeRotation(GameObject target, Vector3 amount, float time)
    {
        target.transform.eulerAngles = amount;
    }
}
