/*
 * Adds an integer parsed from a string, for example "3", to the stored maximum body length.
 */
using UnityEngine;

public class MaxLength : MonoBehaviour
{

    void Start()
    {

    }


    public void LENGTH_UP(string numberStr)
    {
        Debug.Log("Increase body length");

        int number = int.Parse(numberStr);

        GameDataCenter.Instance.BribelixData.bribelixDynamic.data.maxBodyLength += number;
    }
}
