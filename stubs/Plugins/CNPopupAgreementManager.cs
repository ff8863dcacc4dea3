// Stands in for CNPopupAgreementManager, the publisher's agreement pop-up SDK: only an Inspector field of Init
// refers to it and nothing calls it, so it is an empty MonoBehaviour.
using UnityEngine;

public class CNPopupAgreementManager : MonoBehaviour
{
}
