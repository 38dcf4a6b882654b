/*
 * Component that marks an item as plantable and holds its inspector-set plant type.
 */
using UnityEngine;
using Prinelix;

public class Plantable : MonoBehaviour
{
  public PlantType PlantType
  {
    get { return this._plantType; }
  }

  [SerializeField]
  private PlantType _plantType;
}
