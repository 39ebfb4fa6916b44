/// <summary>
/// Data holder: winnable items (id, win order, tab) plus an array of win counts.
/// </summary>
public class WinnableThemeConfig {
	public WinnableItem[] items;
	public int[] winCounts;

	public class WinnableItem {
		public int id;
		public int winOrder;
		public int tab;
	}
}
