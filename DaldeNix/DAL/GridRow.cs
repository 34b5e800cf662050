namespace DaldeNix.DAL
{
    /// <summary>
    /// One grid row of nine values (Item1..Item9), as the supplementary edit list hands rows to
    /// the screen's JSON.
    /// </summary>
    public class GridRow<T1, T2, T3, T4, T5, T6, T7, T8, T9>
    {
        public T1 Item1 { get; private set; }
        public T2 Item2 { get; private set; }
        public T3 Item3 { get; private set; }
        public T4 Item4 { get; private set; }
        public T5 Item5 { get; private set; }
        public T6 Item6 { get; private set; }
        public T7 Item7 { get; private set; }
        public T8 Item8 { get; private set; }
        public T9 Item9 { get; private set; }

        public GridRow(T1 item1, T2 item2, T3 item3, T4 item4, T5 item5, T6 item6, T7 item7, T8 item8, T9 item9)
        {
            Item1 = item1;
            Item2 = item2;
            Item3 = item3;
            Item4 = item4;
            Item5 = item5;
            Item6 = item6;
            Item7 = item7;
            Item8 = item8;
            Item9 = item9;
        }
    }
}
