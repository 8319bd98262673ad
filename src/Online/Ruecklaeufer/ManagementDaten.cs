/*
 * Answers per-apoIK questions over a list of ManagementData entries: every query walks the list in
 * order and stops at the first entry whose apoIK matches, so later duplicates are never seen. The
 * status checks delegate to that entry; with no match they return false and getManagementData
 * returns null, so use hasManagementData to tell an absent entry from a false status.
 */
using System.Collections.Generic;

namespace De.BradeFen.CommonLib.Objects.Online.Ruecklaeufer
{
  /**
   * Verwaltung der Management_Daten.
   */
  public class ManagementDaten
  {
    private List<ManagementData> listOfManagementData;

    public ManagementDaten(List<ManagementData> listOfManagementData)
    {
      // Keeps the caller's list itself, so later changes to it alter query results; a null list
      // makes each query throw NullReferenceException at its foreach.
      this.listOfManagementData = listOfManagementData;
    }

    public bool hasManagementData(int apoIK)
    {
      foreach (var managementData in listOfManagementData)
      {
        if (managementData.apoIK == apoIK)
          return true;
      }
      return false;
    }

    public ManagementData getManagementData(int apoIK)
    {
      foreach (var managementData in listOfManagementData)
      {
        if (managementData.apoIK == apoIK)
          return managementData;
      }
      return null;
    }

    public bool isPurchased(int apoIK)
    {
      foreach (var managementData in listOfManagementData)
      {
        if (managementData.apoIK == apoIK)
          return managementData.IsPurchased();
      }
      return false;
    }

    public bool isEvaluation(int apoIK)
    {
      foreach (var managementData in listOfManagementData)
      {
        if (managementData.apoIK == apoIK)
          return managementData.IsEvaluation();
      }
      return false;
    }

    public bool isEvaluationAbgelaufen(int apoIK)
    {
      foreach (var managementData in listOfManagementData)
      {
        if (managementData.apoIK == apoIK)
          return managementData.IsEvaluationAbgelaufen();
      }
      return false;
    }

    public bool isFreigeschaltet(int apoIK)
    {
      foreach (var managementData in listOfManagementData)
      {
        if (managementData.apoIK == apoIK)
          return managementData.IsFreigeschaltet();
      }
      return false;
    }
  }
}
