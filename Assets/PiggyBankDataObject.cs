/*
 * Data object that marks a piggy bank module; it holds only its Type constant.
 */
using UnityEngine;

public class PiggyBankDataObject : IModuleDataObject
{
    public const string Type = "PiggyBank";
}
