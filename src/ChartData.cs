namespace De.BradeFen.CommonLib.Objects;

using System.Collections;

/// <summary>
/// Holds the chart title, the y-axis title and any number of SeriesData objects in insertion order.
/// </summary>
public class ChartData
{
    private string titelDesCharts;
    private string titelDerYAchse;
    private ArrayList seriesDataAL = new ArrayList();


    /// <summary>
    /// Dieser Konstruktor kann verwendet werden, wenn noch einzelne SeriesData-Objekte hinzugefügt werden sollen.
    /// </summary>
    /// <param name="titelDesCharts"></param>
    /// <param name="titelDerYAchse"></param>
    public ChartData(string titelDesCharts, string titelDerYAchse)
    {
        this.titelDesCharts = titelDesCharts;
        this.titelDerYAchse = titelDerYAchse;
    }

    /// <summary>
    /// Mit diesem Konstruktor kann ein einziges SeriesData-Objekt eingefügt werden.
    /// </summary>
    /// <param name="titelDesCharts"></param>
    /// <param name="seriesData"></param>
    /// <param name="titelDerYAchse"></param>
    public ChartData(string titelDesCharts, SeriesData seriesData, string titelDerYAchse)
    {
        this.titelDesCharts = titelDesCharts;
        this.seriesDataAL.Add(seriesData);
        this.titelDerYAchse = titelDerYAchse;
    }

    /// <summary>
    /// Mit diesem Konstruktor kann ein Array mit SeriesData-Objekte eingefügt werden.
    /// </summary>
    /// <param name="titelDesCharts"></param>
    /// <param name="seriesDataArray"></param>
    /// <param name="titelDerYAchse"></param>
    public ChartData(string titelDesCharts, SeriesData[] seriesDataArray, string titelDerYAchse)
    {
        this.titelDesCharts = titelDesCharts;
        // A null array throws ArgumentNullException here; null entries inside it are accepted.
        this.seriesDataAL.AddRange(seriesDataArray);
        this.titelDerYAchse = titelDerYAchse;
    }

    public int Count
    {
        get { return this.seriesDataAL.Count; }
    }

    public string TitelDesCharts
    {
        get { return titelDesCharts; }
    }

    public string TitelDerYAchse
    {
        get { return titelDerYAchse; }
    }

    public void addSeriesData(SeriesData seriesData)
    {
        this.seriesDataAL.Add(seriesData);
    }

    /// <summary>
    /// Returns the internal list itself, so changes by the caller change this chart.
    /// </summary>
    public ArrayList getSeriesData()
    {
        return this.seriesDataAL;
    }

}
