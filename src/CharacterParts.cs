/*
 * Holds references to a ragdoll's limb bodies and can pull them back to their starting pose. Awake
 * collects eleven body transforms in a fixed order and records each one's local position and
 * rotation by index. After Reset is called, every physics step moves each collected transform part
 * of the way back toward its recorded pose until StopReset is called. The leftHand, rightHand,
 * leftLeg and rightLeg transforms are not among the collected ones.
 */
using System.Collections.Generic;
using UnityEngine;

public class CharacterParts : MonoBehaviour
{
    [Header("Spine")]
    public Rigidbody2D spineUpper;
    public Rigidbody2D spineLower;
    [Header("Head")]
    public Rigidbody2D head;
    [Header("Left Hand")]
    public Transform leftHand;
    public Rigidbody2D leftHandUpper;
    public Rigidbody2D leftHandLower;
    [Header("Right Hand")]
    public Transform rightHand;
    public Rigidbody2D rightHandUpper;
    public Rigidbody2D rightHandLower;
    [Header("Left Leg")]
    public Transform leftLeg;
    public Rigidbody2D leftLegUpper;
    public Rigidbody2D leftLegLower;
    [Header("Right Leg")]
    public Transform rightLeg;
    public Rigidbody2D rightLegUpper;
    public Rigidbody2D rightLegLower;
    [Header("Other:")]
    public SpriteRenderer healthSprite;

    private Vector3[] lastData;
    public List<Transform> transforms = new List<Transform>();
    /// <summary>
    /// Both arrays are indexed in the same order as transforms, so index i of each belongs to
    /// transforms[i].
    /// </summary>
    public Vector3[] savePosData, saveRotData;
    private bool isReset;

    private void Awake()
    {
        transforms.Add(spineUpper.transform);
        transforms.Add(spineLower.transform);
        transforms.Add(head.transform);

        transforms.Add(leftHandUpper.transform);
        transforms.Add(leftHandLower.transform);

        transforms.Add(rightHandUpper.transform);
        transforms.Add(rightHandLower.transform);

        transforms.Add(leftLegUpper.transform);
        transforms.Add(leftLegLower.transform);

        transforms.Add(rightLegUpper.transform);
        transforms.Add(rightLegLower.transform);

        savePosData = new Vector3[transforms.Count];
        saveRotData = new Vector3[transforms.Count];

        for (int i = 0; i < transforms.Count; i++)
        {
            savePosData[i] = transforms[i].localPosition;
            saveRotData[i] = transforms[i].localEulerAngles;
        }
    }

    public void FixedUpdate()
    {
        if (isReset)
        {
            for (int i = 0; i < transforms.Count; i++)
            {
                Transform t = transforms[i];
                // Lerp with factor deltaTime times 5 closes a fixed share of the remaining gap
                // each step: with a 0.02 s step it moves a tenth of the way. The pose therefore
                // approaches the saved values without snapping to them.
                t.localPosition = Vector3.Lerp(t.localPosition, savePosData[i], Time.deltaTime * 5f);
                t.localEulerAngles = Vector3.Lerp(t.localEulerAngles, saveRotData[i], Time.deltaTime * 5f);
            }
        }
    }

    public void Reset()
    {
        isReset = true;
    }

    public void StopReset()
    {
        isReset = false;
    }
}
