using UnityEngine;
using System;

public class StorageExample1 : MonoBehaviour {

	[Serializable]
	private class ExampleSettingData1 {
		public float	Volume;
		public int		Score;
		public string	Name;	
	}
	
	/// <summary>
	/// Each value is stored under a string key and comes back as object, so every Load needs a cast
	/// or "as" to the saved type.
	/// </summary>
	void Start () {
		//保存/加载 具有唯一键/值的数据。下面是例子：" data1 “是关键值, " ExampleSettingData1 "类型的对象是值。
		ExampleSettingData1 data = new ExampleSettingData1();
		data.Name = "John Doe";
		data.Score = 12345;
		data.Volume = 1.0f;
		// "(key, data)"でquick 保存。
		Storage.Save("data1", data);
		
		// "key" 值是用来加载 。
		ExampleSettingData1 load = Storage.Load("data1", null) as ExampleSettingData1;
		Debug.Log( string.Format("name:{0}, score:{1}, volumn:{2}", load.Name , load.Score , load.Volume) );
		
		// 将储存的对象类型在类 "ExampleStorage1 "中指定。
		ExampleStorage1 data2 = new ExampleStorage1();
		Storage.Save( "item1" , data2 ); // 保存 "item1 “对象
		
		// 通过使用“ExampleStorage1 ” 的 “item1” 关键值加载类型 。
		ExampleStorage1 load2 = Storage.Load( "item1" , null ) as ExampleStorage1;
		Debug.Log( string.Format("id:{0}, cost:{1}", load2.ID , load2.Cost) );
		
		//也可以储存和读取被称为 int/float/string 的一个通过值。
		float pi = 3.141592f;
		int temp = 42;
		Storage.Save( "pi" , pi );   // 保存float 型值“3.141592”
		Storage.Save( "temp" , temp ); // 保存int型值“42”
		// A (float) or (int) cast unboxes, which throws unless the stored object is exactly that
		// boxed type.
		float load_pi = (float)Storage.Load( "pi" , null );      // 读取储存的float 型值
		int load_temp = (int)Storage.Load( "temp" , null );      // 读取储存的int型值
		Debug.Log( string.Format("pi:{0}, temp:{1}", load_pi , load_temp) );
		
		//（有关通过值储存的更多信息请参考“Storage.cs”的代码。）
		
	}
	
	/// <summary>
	/// data2 is saved without SetData, so the log above prints the initializer values DefaultItemID
	/// and 100.
	/// </summary>
	[Serializable]
	private class ExampleStorage1 {
		public string	ID	= "DefaultItemID";
		public int		Cost	= 100;
	
		public void SetData( string target_id, int target_cost ){
			ID = target_id;
			Cost = target_cost;
		}
	}
}
