using System;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

public class StoreTests
{
	readonly ITestOutputHelper log;
	public StoreTests(ITestOutputHelper log) { this.log = log; }

	[Fact]
	public void Debug()
	{
		using (Play p = new Play())
		{
			p.Do("quit");
			Play q = p.Restart();
			q.Do("tap cancelButton", "tap storeButton", "tap cancelButton", "tap buyBucksButton", "wait 1");
			foreach (GameObject go in EngineHost.AllSceneObjects())
			{
				SpriteText t = go.GetComponent<SpriteText>();
				if (t != null && go.name.StartsWith("price"))
					log.WriteLine(go.name + " '" + t.Text + "' act=" + go.activeInHierarchy + " en=" + t.enabled + " r=" + (t.renderer == null ? "null" : t.renderer.enabled.ToString()) + " pos=" + go.transform.position + " scale=" + go.transform.lossyScale);
			}
			foreach (Camera c in UnityEngine.Object.FindObjectsOfType(typeof(Camera)))
				log.WriteLine(c.name + " en=" + c.enabled + " pos=" + c.transform.position + " near=" + c.nearClipPlane + " far=" + c.farClipPlane + " s=" + c.WorldToScreenPoint(new Vector3(0, 500, 2)));
			log.WriteLine(q.Screen);
			q.Dispose();
		}
	}
}
