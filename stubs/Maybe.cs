// Stand-in for slz.Maybe, the maker's licence-key check, which can't be had. The licence check stays in force: this
// one refuses every key, so the two-user evaluation mode is what runs.
namespace slz
{
	public class Maybe
	{
		private string text;

		public Maybe(string text) { this.text = text; }

		//whether the key is valid: no key is
		public bool aaaaa() { return false; }

		//what a valid key would tell: the company, the number of users and the licence number
		public string bbbbb() { return ""; }
		public int ccccc() { return 0; }
		public int ddddd() { return 0; }

		public override string ToString() { return text; }
	}
}
