using UnityEngine;

public class IntStore : MonoBehaviour
{
    public int value;
}
