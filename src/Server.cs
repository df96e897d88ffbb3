/*
 * Tracks server capacity and usage, and sends a one-time monitoring email when RAM or storage
 * usage crosses its warning fraction. Each usage setter stores the value, recomputes the ratio and
 * compares it with the threshold. A flag records that the warning fired and is cleared only when
 * usage falls back below the threshold, so a later crossing warns again. CPU load keeps the same
 * kind of flag but sends no mail. GetUpgradeOptions bundles upgrade amounts and costs.
 */
using UnityEngine;
using System;


public class Server
{
    /// <summary>
    /// Only the usage setters check thresholds, so changing a capacity re-evaluates the flags only
    /// when usage is next set.
    /// </summary>
    public int RamCapacity { get; set; } = GlobalSettings.SERVER_RAM_INITIAL_CAPACITY_GB;
    public int StorageCapacity { get; set; } = GlobalSettings.SERVER_STORAGE_INITIAL_CAPACITY_GB;

    private int storageUsed;
    private float ramUsed_GB;
    private float cpuLoad;

    // Warning flags
    // We're raising these to make sure the email only gets sent once when the threshold is hit
    private bool ramWarningThresholdReached;
    private bool storageWarningThresholdReached;
    private bool cpuWarningThresholdReached;

    #region Properties
    public float RamUsed_GB {
        get => ramUsed_GB;
        set
        {
            ramUsed_GB = value;
            // Example: 6.4 of 8 GB gives 0.8, which meets the threshold, so the email and log
            // message go out once and the flag blocks repeats until usage drops under 0.8.
            if (!ramWarningThresholdReached  && RamPercentageUsed >= GlobalSettings.SERVER_RAM_CAPACITY_WARNING_THRESHOLD)
            {
                ProgramSupervisor.instance.EMail.ReceiveEmail("Monitoring_Ram_Capacity_Warning.html", true);
                new MonitoringLogMessage("", "", "Warnung: Systemlast liegt über 80%. Leistungsupgrade empfohlen.");
                ramWarningThresholdReached = true;
            }
            else if (RamPercentageUsed < GlobalSettings.SERVER_RAM_CAPACITY_WARNING_THRESHOLD) 
            {
                ramWarningThresholdReached = false;
            }
        }
    }

    /// <summary>
    /// The float numerator makes this a fractional ratio without a cast.
    /// </summary>
    public float RamPercentageUsed => RamUsed_GB / RamCapacity;

    public int StorageUsed {
        get => storageUsed;
        set
        {
            storageUsed = value;
            if (!storageWarningThresholdReached && StoragePercentageUsed >= GlobalSettings.SERVER_STORAGE_CAPACITY_WARNING_THRESHOLD)
            {
                ProgramSupervisor.instance.EMail.ReceiveEmail("Monitoring_Storage_Capacity_Warning.html", true);
                storageWarningThresholdReached = true;
            }
            else if (StoragePercentageUsed < GlobalSettings.SERVER_STORAGE_CAPACITY_WARNING_THRESHOLD)
            {
                storageWarningThresholdReached = false;
            }
        }
    }

    /// <summary>
    /// The cast avoids integer division: 800 / 1000 would be 0 as integers, but as a float it is
    /// 0.8, which triggers the warning.
    /// </summary>
    public float StoragePercentageUsed => (float)StorageUsed / StorageCapacity;

    public float CpuLoad {
        get => cpuLoad;
        set
        {
            cpuLoad = value;
            if (!cpuWarningThresholdReached && cpuLoad >= GlobalSettings.SERVER_CPU_LOAD_WARNING_THRESHOLD)
            {
                cpuWarningThresholdReached = true;
            }
            else if(cpuLoad < GlobalSettings.SERVER_CPU_LOAD_WARNING_THRESHOLD)
            {
                cpuWarningThresholdReached = false;
            }
        }
    }
    #endregion

    /// <summary>
    /// Amounts and costs come from the STORAGE_/RAM_UPGRADE constants, the same ones the upgrade
    /// purchases use.
    /// </summary>
    internal ServerUpgradeOptions GetUpgradeOptions()
    {
        // Testing
        return new ServerUpgradeOptions
        {
            storage1Amount = GlobalSettings.STORAGE_UPGRADE_AMOUNT_SMALL,
            storage1Cost = GlobalSettings.STORAGE_UPGRADE_COST_SMALL,
            storage2Amount = GlobalSettings.STORAGE_UPGRADE_AMOUNT_BIG,
            storage2Cost = GlobalSettings.STORAGE_UPGRADE_COST_BIG,
            performance1Cost = GlobalSettings.RAM_UPGRADE_COST_SMALL,
            performance2Cost = GlobalSettings.RAM_UPGRADE_COST_BIG
        };
    }

}

/// <summary>
/// Serializable bundle of upgrade amounts and costs that GetUpgradeOptions returns.
/// </summary>
[Serializable]
public class ServerUpgradeOptions
{
    public int storage1Amount;
    public int storage1Cost;
    public int storage2Amount;
    public int storage2Cost;
    public int performance1Cost;
    public int performance2Cost;
}
