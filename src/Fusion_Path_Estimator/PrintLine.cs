namespace Fusion_Path_Estimator
{
    /// <summary>
    /// One line of a printed report. ReportPage prints headers in bold and moves each line right
    /// by Indent * 10.
    /// </summary>
    public class PrintLine
    {
        public bool IsHeader { get; set; }
        public int Indent { get; set; }
        public string Text { get; set; }
    }
}
