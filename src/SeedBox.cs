using UnityEngine;

//marks a placed object; ItemSystem.findItemTypeForObject tells its item type by this component
public class SeedBox : MonoBehaviour
{
}
