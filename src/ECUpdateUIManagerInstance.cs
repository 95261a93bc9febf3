///更新进度显示的实例：用到时才创建，销毁后再用会重新创建
public static class ECUpdateUIManagerInstance
{
	static ECUpdateUIManager _value;

	public static ECUpdateUIManager Value
	{
		get
		{
			// After Release, the next read builds a new manager along with a new UI object.
			if( _value == null )
				_value = new ECUpdateUIManager();
			return _value;
		}
	}

	internal static void Release()
	{
		_value = null;
	}
}
