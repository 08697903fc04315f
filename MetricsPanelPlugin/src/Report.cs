/*
 * Describes a table or chart report over playthrough metrics and builds its data as a System.Data
 * DataTable. A report is read from XML by ParseFromXElement and written back by ToXElement; each
 * column is a three-slot array holding the metric id, an optional aggregate function and a cached
 * column name. GetReportData needs the MetricsPanel property to be set first. It builds a table
 * with Name and TimeId columns followed by one column per report column, fills one row per data
 * point of each rendered playthrough, and collapses everything to a single aggregate row when any
 * column has a function.
 */
using System;
using System.Collections.Generic;
using birch = System.Xml.Linq;
using dotNet = System.Data;
using System.Linq;

using CSharpFramework;

namespace MetricsPanelPlugin
{
    public class Report
    {
        private MetricsPanel mMetricsPanel;

        private String mReportName;
        private VisualizationType mReportType;
        private AggregationType mCalculationType;
        private int mBoxSize;

        /// <summary>
        /// Each entry is { metricId, function, column name }; the third slot stays empty until
        /// CreateTableWithColumns fills it.
        /// </summary>
        private List<String[]> mColumns;
        /// <summary>
        /// Set when a column asks for "name"; such a column gets no table column of its own,
        /// because the Name column already holds the playthrough name.
        /// </summary>
        private bool mUsePlaythroughNames;

        /// <summary>
        /// Maps cached column names to their data types, so later rebuilds reuse the types worked
        /// out on the first build.
        /// </summary>
        private Dictionary<String, Type> mColumnDataTypes;

        private enum VisualizationType
        {
            Invalid = 0,
            Table,
            Chart
        }

        private enum AggregationType
        {
            Invalid = 0,
            All,
            GridBased
        }

        private dotNet.DataTable mDataTable;
        private bool mUsesAggregates;

        public String ReportName
        {
            get { return mReportName; }
            set { mReportName = value; }
        }

        private VisualizationType ReportType
        {
            get { return mReportType; }
            set { mReportType = value; }
        }

        private AggregationType CalculationType
        {
            get { return mCalculationType; }
            set { mCalculationType = value; }
        }

        public int BoxSize
        {
            get { return mBoxSize; }
            set { mBoxSize = value; }
        }

        public List<String[]> Columns
        {
            get { return mColumns; }
            set { mColumns = value; }
        }

        public bool UsePlaythroughNames
        {
            get { return mUsePlaythroughNames; }
        }

        public MetricsPanel MetricsPanel
        {
            set { mMetricsPanel = value; }
        }

        public Report(MetricsPanel metricsPanel = null)
        {
            mColumns = new List<String[]>();
            mColumnDataTypes = new Dictionary<String, Type>();
            
            mReportType = VisualizationType.Invalid;
            mCalculationType = AggregationType.Invalid;
            mDataTable = null;
            mUsePlaythroughNames = false;
            mMetricsPanel = metricsPanel;
        }

        public static Report ParseFromXElement(birch.XElement reportXml)
        {
            // Parsed reports have no panel, so MetricsPanel must be assigned before GetReportData
            // is called.
            Report report = new Report(null);

            try
            {
                if (reportXml.Attribute("name") != null)
                {
                    report.ReportName = reportXml.Attribute("name").Value;
                }
                else
                {
                    throw new Exception("The report is missing its name attribute.");
                }

                birch.XElement descriptionElem = reportXml.Element("Description");

                if (descriptionElem == null)
                {
                    throw new Exception("The report is missing its description.");
                }

                if (descriptionElem.Attribute("type") == null)
                {
                    throw new Exception("The report is missing its visualization type.");
                }

                // Enum.TryParse is case-sensitive and also accepts numeric strings; the name
                // Invalid parses here, but ToXElement later refuses it.
                if (!Enum.TryParse(descriptionElem.Attribute("type").Value, out report.mReportType))
                {
                    throw new Exception("The report has an invalid visualization type.");
                }

                if (descriptionElem.Attribute("calculation") == null)
                {
                    throw new Exception("The report is missing its aggregation type.");
                }

                if (!Enum.TryParse(descriptionElem.Attribute("calculation").Value, out report.mCalculationType))
                {
                    throw new Exception("The report has an invalid aggregation type.");
                }

                // boxsize is required and read only for GridBased; for other types mBoxSize stays
                // 0.
                if (report.mCalculationType == AggregationType.GridBased)
                {
                    if (descriptionElem.Attribute("boxsize") == null)
                    {
                        throw new Exception("The report cannot do grid-based calculation without a 'boxsize'");
                    }

                    if (!Int32.TryParse(descriptionElem.Attribute("boxsize").Value, out report.mBoxSize))
                    {
                        throw new Exception("The boxsize property must be a valid integer.");
                    }
                }

                var columns = reportXml.Elements("Column");

                if (columns.Count() == 0)
                {
                    throw new Exception("The report must have at least one column defined.");
                }

                foreach (var column in columns)
                {
                    // Slot 1 stays empty when there is no function attribute, and slot 2 is left
                    // for the computed column name. The metricId value itself is checked only
                    // later, in GetColumnNameAndType.
                    String[] chartColumns = new String[3] { String.Empty, String.Empty, String.Empty };

                    if (column.Attribute("metricId") == null)
                    {
                        throw new Exception("One or more of the columns cannot be constructed because it is missing its metricId.");
                    }

                    chartColumns[0] = column.Attribute("metricId").Value;

                    if (column.Attribute("function") != null)
                    {
                        chartColumns[1] = column.Attribute("function").Value;
                    }
                    
                    report.mColumns.Add(chartColumns);
                }
            }
            catch (Exception initException)
            {
                // Every error above is rewrapped with the report name; when the name attribute
                // itself was missing, the name is null and concatenates as nothing.
                throw new Exception("Cannot generate the " + report.ReportName + " Report. " + initException.Message);
            }

            return report;
        }

        public birch.XElement ToXElement()
        {
            if (String.IsNullOrEmpty(mReportName))
            {
                throw new Exception("This Report must have a name in order to serialize.");
            }

            if (mReportType == VisualizationType.Invalid)
            {
                throw new Exception("This Report does not have a valid visualization type.");
            }

            if (mCalculationType == AggregationType.Invalid)
            {
                throw new Exception("This Report does not have a valid aggregation type.");
            }

            if (mColumns.Count == 0)
            {
                throw new Exception("This Report needs at least one column in order to serialize it.");
            }

            // The root is written as Chart whatever the report type, and ParseFromXElement does
            // not check the root name, so the two round-trip.
            birch.XElement reportXml = new birch.XElement("Chart",
                new birch.XAttribute("name", mReportName),
                new birch.XAttribute("usecustom", "false"),
                new birch.XElement("Description", 
                    new birch.XAttribute("type", mReportType.ToString()), 
                    new birch.XAttribute("calculation", mCalculationType.ToString())));
                    
            if (mCalculationType == AggregationType.GridBased)
            {
                // Written only for GridBased, matching the parser, which reads boxsize only in
                // that case.
                reportXml.Element("Description").SetAttributeValue("boxsize", mBoxSize.ToString());
            }

            foreach (var column in mColumns)
            {
                if (String.IsNullOrEmpty(column[0]))
                {
                    throw new Exception("All columns in a Report must have an associated value for its content.");
                }

                // An empty function is written as function="", which the parser reads back as an
                // empty slot, just as if the attribute were absent.
                reportXml.Add(new birch.XElement("Column", new birch.XAttribute("metricId", column[0]), new birch.XAttribute("function", column[1])));
            }

            return reportXml;
        }

        public dotNet.DataTable GetReportData(bool recalculateData = false)
        {
            // Reuses the previous table unless asked to recalculate, so changes to the panel's
            // playthroughs are not seen until then.
            if (!recalculateData && mDataTable != null)
            {
                return mDataTable;
            }

            if (mMetricsPanel == null)
            {
                throw new Exception("Cannot retrieve playthrough data without a reference to the Metrics Panel.");
            }

            List<Playthrough> playthroughs = mMetricsPanel.RenderedPlaythroughs;

            // With no rendered playthroughs, the result is an empty table with no columns at all.
            if (playthroughs.Count == 0)
            {
                mDataTable = new dotNet.DataTable();
            }
            else
            {
                mDataTable = CreateTableWithColumns();
                AddRows(ref mDataTable, playthroughs);
            }
            
            return mDataTable;
        }

        private dotNet.DataTable CreateTableWithColumns()
        {
            dotNet.DataTable table = new dotNet.DataTable();
            // Reset here and set again below if any column has a function.
            mUsesAggregates = false;

            dotNet.DataColumn playthroughNameColumn = new dotNet.DataColumn
            {
                ColumnName = "Name",
                DataType = typeof(string),
                ReadOnly = true,
            };

            table.Columns.Add(playthroughNameColumn);

            dotNet.DataColumn playthroughTimeIdColumn = new dotNet.DataColumn
            {
                ColumnName = "TimeId",
                DataType = typeof(float),
                ReadOnly = true,
            };

            table.Columns.Add(playthroughTimeIdColumn);

            foreach (var column in mColumns)
            {
                String columnName = String.Empty; ;
                Type columnType = null;

                // A filled slot 2 means the column was resolved on an earlier build, so its name
                // and type come from the cache instead of being recomputed; this also keeps
                // mColumnDataTypes.Add from meeting the same key twice.
                if (column[2] != String.Empty)
                {
                    columnName = column[2];
                    columnType = mColumnDataTypes[columnName];
                }
                else
                {
                    // The name column is never cached in slot 2, so it is recognised here on every
                    // build.
                    if (column[0] == "name")
                    {
                        mUsePlaythroughNames = true;
                        continue;
                    }

                    GetColumnNameAndType(column[0], column[1], out columnName, out columnType);

                    // Throws if two columns produce the same name, such as the same metric listed
                    // twice with the same function.
                    mColumnDataTypes.Add(columnName, columnType);

                    // Save our custom column names for later use.
                    column[2] = columnName;
                }

                if (!String.IsNullOrEmpty(column[1]))
                {
                    mUsesAggregates = true;
                }
                
                dotNet.DataColumn tableColumn = new dotNet.DataColumn();

                tableColumn.ColumnName = columnName;
                tableColumn.DataType = columnType;

                table.Columns.Add(tableColumn);
            }

            return table;
        }

        private void GetColumnNameAndType(String dataId, String aggregateType, out String columnName, out Type columnType)
        {
            // Valid ids are the keys of EditorPlugin.MetricTypes plus the two built-ins, name and
            // time.
            if (!EditorPlugin.MetricTypes.ContainsKey(dataId) &&
                dataId != "name" && dataId != "time")
            {
                throw new Exception("Column data value is invalid.");
            }

            if (EditorPlugin.MetricTypes.ContainsKey(dataId))
            {
                // The column name is the key of the first MetricNames entry whose value is this
                // id; if none matches, FirstOrDefault yields a default pair and that pair's key is
                // used.
                columnName = mMetricsPanel.MetricNames.Where(m => m.Value == dataId).FirstOrDefault().Key;
                
                // Slot 1 of the MetricTypes entry is the data class. An instance is created only
                // to ask what type of value it reports, so that class needs a public parameterless
                // constructor.
                Type metric = EditorPlugin.MetricTypes[dataId][1];

                RenderableMetric.RenderableData renderable = (RenderableMetric.RenderableData)Activator.CreateInstance(metric);

                columnType = renderable.GetMetricDataType();
            }
            else
            {
                // Built-ins are capitalised, so time becomes the column Time.
                columnName = Char.ToUpper(dataId[0]) + dataId.Substring(1);
            
                if (dataId == "time")
                {
                    columnType = typeof(float);
                }
                else
                {
                    columnType = typeof(String);
                }
            }

            if (!String.IsNullOrEmpty(aggregateType))
            {
                // The function is capitalised and wraps the name; for example, function max on
                // time gives Max(Time).
                columnName = String.Format("{0}({1})", Char.ToUpper(aggregateType[0]) + aggregateType.Substring(1), columnName);
            }
        }

        private void AddRows(ref dotNet.DataTable table, List<Playthrough> playthroughs)
        {
            foreach (Playthrough playthrough in playthroughs)
            {
                foreach (MetricDataPoint datapoint in playthrough.Data)
                {
                    // Row layout: slot 0 holds the playthrough name and slot 1 the data point
                    // time, followed by one slot per non-name column in mColumns order, matching
                    // the columns CreateTableWithColumns added.
                    Object[] row = new Object[table.Columns.Count];
                    row[0] = playthrough.Name;
                    row[1] = datapoint.Time;

                    int index = 2;

                    // Each column but "name", which has no table column, takes one slot; a
                    // metric the data point lacks leaves its slot empty.
                    foreach (var column in mColumns)
                    {
                        if (column[0] == "name")
                        {
                            continue;
                        }

                        // Slot 0 of the MetricTypes entry is the key type used in the data point's
                        // Metrics dictionary.
                        if (EditorPlugin.MetricTypes.ContainsKey(column[0]) &&
                            datapoint.Metrics.ContainsKey(EditorPlugin.MetricTypes[column[0]][0]))
                        {
                            row[index] = datapoint.Metrics[EditorPlugin.MetricTypes[column[0]][0]].GetMetricData();
                        }
                        else if (column[0] == "time")
                        {
                            row[index] = datapoint.Time;
                        }
                        index++;
                    }

                    table.Rows.Add(row);
                }
            }

            // Aggregate data across the entire set
            if (mUsesAggregates)
            {
                // Copy over the existing table, clear it out, and add a single aggregate row
                dotNet.DataTable reportTable = table.Copy();
                // Clear removes the rows but keeps the columns, so the aggregate row below fits
                // the same layout.
                table.Clear();

                int index = 2;
                Object[] aggregateData = new Object[table.Columns.Count];
                foreach (var column in mColumns)
                {
                    if (column[0] == "name")
                    {
                        continue;
                    }

                    if (column[1] != String.Empty)
                    {
                        // Builds a DataTable expression such as max([Max(Time)]) with an empty
                        // filter, so it runs over every copied row; the brackets make the
                        // parentheses in the column name read as part of the name.
                        aggregateData[index] = reportTable.Compute(column[1] + "([" + column[2] + "])", "");
                    }

                    index++;
                }

                // The result is a single row: name, time and columns without a function stay
                // empty, and only the aggregated columns carry values.
                table.Rows.Add(aggregateData);
            }
        }
    }
}
