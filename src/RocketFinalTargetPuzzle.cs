/*
 * Tracks which of four puzzle pieces the player carries and inserts them into a machine. Once
 * every piece is showing, the index of the piece inserted last picks the rocket target, which is
 * shown on the matching canvas and passed to RocketManager.
 */
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// References for one piece; slot is shown while the piece is out of the machine.
/// </summary>
[Serializable]
public class PuzzlePiece
{
        public GameObject       go;
        public InteractableItem interactableItem;
        public Animator         animator;
        public GameObject       slot;
}
public class RocketFinalTargetPuzzle : MonoBehaviour
{
        public PuzzlePiece[] puzzlePieces;
        public GameObject[]  targetCanvases;
        
        /// <summary>
        /// Indexed by piece id, so ids run 0 to 3; puzzlePieces must use the same indices.
        /// </summary>
        private readonly bool[]              piecesOnPlayer = new bool[4];
        private readonly WaitForSeconds      wfs            = new WaitForSeconds(1);

        private void Start()
        {
                foreach (var piece in puzzlePieces)
                {
                        piece.go.SetActive(false);
                }
        }

        public void PickupPiece(int id)
        {
                piecesOnPlayer[id] = true;
        }
        public void PickupPieceFromMachine(int id)
        {
                puzzlePieces[id].go.SetActive(false);
                puzzlePieces[id].slot.SetActive(true);
                piecesOnPlayer[id] = true;
        }
        public void InsertPiece(int id)
        {
                // Inserting a piece not carried does nothing.
                if (!piecesOnPlayer[id]) return;
                piecesOnPlayer[id] = false;
                puzzlePieces[id].go.SetActive(true);
                puzzlePieces[id].animator.SetTrigger("Insert");
                puzzlePieces[id].slot.SetActive(false);
                puzzlePieces[id].interactableItem.interactable = false;
                // Interaction returns after one second.
                StartCoroutine(Wait(()=> puzzlePieces[id].interactableItem.interactable = true));

                // Check if completed
                foreach (PuzzlePiece p in puzzlePieces)
                {
                        // Example: with pieces 0, 1 and 3 shown, inserting 2 completes the set and
                        // selects target 2.
                        if (!p.go.activeInHierarchy) return;
                }
                ChooseTarget(id);

        }

        IEnumerator Wait(Action cb)
        {
                yield return wfs;
                cb();
        }

        void ChooseTarget(int id)
        {
                for (int i = 0; i < targetCanvases.Length; i++)
                        targetCanvases[i].SetActive(i == id);
                
                RocketManager.instance.ChangeCurrentTarget(id);
        }

}
