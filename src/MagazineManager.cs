/*
 * Spawns one randomly picked magazine prefab at the MagazinePosition child, parents it there and
 * hides the holder. ShowMagazine and HideMagazine toggle that holder, so Init must run before
 * either of them.
 */
using UnityEngine;

public class MagazineManager : MonoBehaviour
{
    [SerializeField] private Transform[] magazinePrefabs;
    private Transform magazinePositionInHand;
    
    public void Init()
    {
        magazinePositionInHand = GetComponentInChildren<MagazinePosition>().transform;
        Transform magazine = Instantiate(magazinePrefabs[Random.Range(0, magazinePrefabs.Length)]);
        magazine.position = magazinePositionInHand.position;
        magazine.rotation = magazinePositionInHand.rotation;
        magazine.parent = magazinePositionInHand;
        magazinePositionInHand.gameObject.SetActive(false);
    }
    
    public void ShowMagazine()
    {
        magazinePositionInHand.gameObject.SetActive(true);
    }
    
    public void HideMagazine()
    {
        magazinePositionInHand.gameObject.SetActive(false);
    }
}
