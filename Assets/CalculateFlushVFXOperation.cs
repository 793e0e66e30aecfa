/*
 * Gathers the flush spawn data of every flush VFX result in the last spin into one list, then
 * hands that list and the caller's final list to the helper's overlapping-height filter. With no
 * spin, the operation completes at once and collects nothing.
 */
using Engine;
using System.Collections;
using System.Collections.Generic;

public class CalculateFlushVFXOperation : MachineViewOperation
{
    /// <summary>
    /// The caller's final list is stored as the same object rather than copied, so the caller holds
    /// the list that the filter receives as its second argument.
    /// </summary>
    public CalculateFlushVFXOperation(SimpleMachineView view, Spin lastSpin, List<FlushSpawnDatum> finalFlushSpawnData) : base(view)
    {
        Skippable = false;
        LastSpin = lastSpin;
        UnfilteredFlushSpawnData = new List<FlushSpawnDatum>();
        FinalFlushSpawnData = finalFlushSpawnData;
        FlushVFXHelper = new FlushVFXComponent();
    }

    private Spin LastSpin { get; set; }
    private List<FlushSpawnDatum> UnfilteredFlushSpawnData { get; set; }
    private List<FlushSpawnDatum> FinalFlushSpawnData { get; set; }
    private FlushVFXComponent FlushVFXHelper { get; set; }

    protected override System.Collections.IEnumerator Process()
    {
        if (LastSpin == null)
        {
            Complete();
            yield break;
        }
        // This flattens each result's spawn data into one list, in result order and then datum
        // order.
        foreach (FlushVFXResult result in LastSpin.Result.FlushVFXResults)
        {
            foreach (FlushSpawnDatum datum in result.FlushSpawnData)
            {
                UnfilteredFlushSpawnData.Add(datum);
            }
        }
        FlushVFXHelper.FilterOverlappingHeightSpawnData(UnfilteredFlushSpawnData, FinalFlushSpawnData);
    }
}
