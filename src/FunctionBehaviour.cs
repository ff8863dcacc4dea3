using System;
using UnityEngine;

public class FunctionBehaviour : MonoBehaviour
{
    public Action<GameObject> function;

    void Update()
    {
        function(gameObject);
    }

    public static FunctionBehaviour AddTo(Component c, Action<GameObject> function)
    {
        FunctionBehaviour fb = c.gameObject.AddComponent<FunctionBehaviour>();
        fb.function = function;
        return fb;
    }
}
