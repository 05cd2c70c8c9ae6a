using UnityEngine;

public class CharacterSelector_DefaultSelection : MonoBehaviour
{
}
