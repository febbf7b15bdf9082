/*
 * A record player, reached through a static instance, that takes the first VinylRecord entering
 * its trigger while empty. It drops the record from the player's hand, parents it at the record
 * slot, starts the record's clip as alternative music and marks itself playing. Update eases the
 * handle toward the play or rest angle and spins the current record. RemoveRecord, called when the
 * record is picked up again, stops the music and empties the slot.
 */
using UnityEngine;
using Sirenix.OdinInspector;

public class VinylRecordPlayer : MonoBehaviour
{
    public static VinylRecordPlayer instance;
    
    [ReadOnly] public bool isPlaying;
    [ReadOnly] public Transform currentRecord;
    
    [SerializeField] private AudioSource audioSource;
    
    [SerializeField] private float recordSpinSpeed;
    [SerializeField] private Transform handle;
    [SerializeField, ReadOnly] private float handleCurrentPos;
    [SerializeField] private float handleDefaultPos;
    [SerializeField] private float handlePlayPos;
    [SerializeField] private Transform vinylRecordPos;

    private Vector3 handleRotation = Vector3.zero;

    private void Awake()
    {
        // The last record player to run Awake becomes the instance.
        instance = this;
    }

    private void Update()
    {
        // Lerping by deltaTime closes about that fraction of the gap each frame, so the handle
        // eases toward its target.
        handleCurrentPos = Mathf.Lerp(handleCurrentPos, isPlaying ? handlePlayPos : handleDefaultPos, Time.deltaTime);
        handleRotation.y = handleCurrentPos;
        handle.localRotation = Quaternion.Euler(handleRotation);

        if (isPlaying)
        {
            currentRecord.Rotate(Vector3.up, recordSpinSpeed * Time.deltaTime);
            // Pinning the local position to zero every frame keeps the spinning record on the
            // slot.
            currentRecord.localPosition = Vector3.zero;
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        // Only one record at a time; others are ignored until RemoveRecord empties the slot.
        if (currentRecord != null)
        {
            return;
        }

        if (other.GetComponent<VinylRecord>() is var vinylRecord && vinylRecord != null)
        {
            currentRecord = vinylRecord.transform;
            // A record in the player's hand must be released before it is reparented under the
            // record player.
            if (vinylRecord.isHeld) PlayerTargetingSystem.instance.Drop();
            vinylRecord.OnDrop();
            MusicManager.instance.StartAlternativeMusic(vinylRecord.audioClip);
            isPlaying = true;
            currentRecord.parent = vinylRecordPos;
            currentRecord.localPosition = Vector3.zero;
            currentRecord.localRotation = Quaternion.identity;
        }
    }

    public void RemoveRecord()
    {
        MusicManager.instance.StopAlternativeMusic();
        // The record's parent is left unchanged here; VinylRecord calls this before its base
        // pickup runs.
        currentRecord = null;
        isPlaying = false;
    }
}
