/*
 * A MonoBehaviour test harness for the DataPool API. On Start it runs ElementDataSample. That
 * method loads a compiled pool from file and registers "id" as the key of several essence arrays.
 * It then reads values three ways: by Query path, by chained indexers, and by FindByKey. It logs
 * the members and array elements it finds. test1 shows the same access for simple values, struct
 * members and struct arrays.
 */
using UnityEngine;

public class TestDataPool : MonoBehaviour
{
    void test1()
    {
        // 读取数据池
        DataPool dataPool = new DataPool();
        // Load reads a file by name, while DataAnimEvent uses LoadFromPackage.
        dataPool.Load("TestComplexArray.DTP", DataPool.DataPoolLoad.ReadOnly);

        // 访问数据池中变量的方法一：使用Query函数。
        // Query函数接受一个字符串形式的表达式，如"tabel.member.member[4]..."的形式

        // 简单变量
        DataPoolVariable var = dataPool.Query("aDyn[2]");
        // Query takes a path expression such as "a[2]" and returns the variable at that path.
        Debug.Log("aDyn[2]=" + var.ToInterger());

        // 结构体成员
        DataPoolVariable vtxSideX = dataPool.Query("sTestC.aVertices[0]");
        Debug.Log("sTestC.aVertices[0]=" + vtxSideX["x"].ToFloat()
            + "," + vtxSideX["y"].ToFloat() + "," + vtxSideX["z"].ToFloat());

        // 结构体数组成员
        var = dataPool.Query("DlgText[7]");
        Debug.Log("DlgText[7]=" + var);

        // 枚举成员
        DataPoolIterator itBegin = dataPool.begin();
        DataPoolIterator itEnd = dataPool.end();
        // Iterating the pool itself walks the top-level variables by name.
        for(DataPoolIterator it = itBegin; it != itEnd; ++it)
        {
            Debug.Log(it.VariableName());
        }
    }

    void EnumMember(DataPoolIterator itBegin, DataPoolIterator itEnd)
    {
        Debug.Log("EnumMember");
        for(DataPoolIterator item = itBegin; item != itEnd; ++item )
        {
            DataPoolVariable v = item.ToVariable();
            Debug.Log(v.GetTypeCategory()+" "+v.VariableName()+"="+v);
        }
    }

    void EnumArray(DataPoolElementIterator itFirst, DataPoolElementIterator itLast)
    {
        // The loop starts from a clone, so itFirst stays at the first element and item - itFirst
        // gives the element's index.
        for(DataPoolElementIterator item = itFirst.Clone(); item != itLast; ++item )
        {
            Debug.Log(item.VariableName() + "[" + (item - itFirst) + "].id=" + item.ToVariable()["id"].ToInterger());
            EnumMember(item.begin(), item.end());
        }
    }

    void ElementDataSample()
    {
        // 读取数据池
        DataPool dataPool = new DataPool();
        dataPool.Load("TestCompileFromFile.DTP",DataPool.DataPoolLoad.ReadOnly);

        // Each call names the group "essence", an array, and "id" as its key field; FindByKey then
        // searches that group by id.
        dataPool.SetKeyOfArray("essence" , "npc_essence" , "id");
        dataPool.SetKeyOfArray("essence" , "loot_object_essence" , "id");
        dataPool.SetKeyOfArray("essence" , "subobj_essence" , "id");
        dataPool.SetKeyOfArray("essence" , "suite_essence" , "id");
        dataPool.SetKeyOfArray("essence" , "normalitem_essence" , "id");
        dataPool.SetKeyOfArray("essence" , "fusion_material_essence" , "id");
        dataPool.SetKeyOfArray("essence" , "monster_essence" , "id");
        dataPool.SetKeyOfArray("essence" , "addon_group_essence" , "id");
        dataPool.SetKeyOfArray("essence" , "equipment_essence" , "id");
        dataPool.SetKeyOfArray("essence" , "celebrity_elixir_essence" , "id");

        DataPoolVariable var = dataPool.Query("equipment_essence");
        Debug.Log(var.VariableName() + "[" + var.GetLength() + "]");

        // The chained indexers and the Query path below point to the same variable, and both are
        // logged so the results can be compared.
        var = var[10]["name"];
        Debug.Log(var.VariableName() + "=" + var);

        var = dataPool.Query("equipment_essence[10].name");
        Debug.Log(var.VariableName() + "=" + var);

        var = dataPool.Query("equipment_essence[10]");
        EnumMember(var.begin(), var.end());

        Debug.Log("IsValid(true):" + var.IsValid());
        Debug.Log("int:" + var["equip_type"].ToInterger() + ",string:" + var["equip_type"]);
        // The label in the log shows that reading a string member as an integer gives 0.
        Debug.Log("(int)string name(=0):" + var["name"].ToInterger());
        Debug.Log("IsValid(=false):" + var["xxx"].IsValid());
        Debug.Log("IsValid(=false):" + var[10].IsValid());


        var = dataPool.FindByKey("essence" , 12610);
        // FindByKey can return null, so the first lookup is checked before its members are listed.
        if(null != var)
        {
           Debug.Log("== FindByKey(" + var.VariableName() + ") ==");
           EnumMember(var.begin() , var.end());
           Debug.Log("== FindByKey ==");
        }

        var = dataPool.FindByKey("essence" , 12701);
        Debug.Log(var.VariableName());

        var = dataPool.Query("loot_object_essence");
        Debug.Log(var.VariableName() + "[" + var.GetLength() + "]");

        // array_begin and array_end give element iterators, which EnumArray walks one element at a
        // time.
        EnumArray(var.array_begin(), var.array_end() );
    }

    void Start()
    {
        Debug.Log("start my test");
        ElementDataSample();
    }
    void Update()
    {
    }
}
