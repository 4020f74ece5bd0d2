/*
 * Lets JsonUtility, which cannot parse a top-level JSON array, read one by wrapping the text in an
 * object with an array field. The other classes are serializable shapes for parsing. test_JSON
 * loads a test asset into RootLibrary on Start and prints each book's fields.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class JsonHelper
{
    public JsonHelper() { }

    public static T[] getJsonArray<T>(string json)
    {
        // For example [{"ID":1}] becomes { "array": [{"ID":1}]}, whose key matches Wrapper's array
        // field by name.
        string newJson = "{ \"array\": " + json + "}";
        Wrapper<T> wrapper = JsonUtility.FromJson<Wrapper<T>>(newJson);

        return wrapper.array;
    }

    [Serializable]
    private class Wrapper<T>
    {
        public T[] array;
    }
    
}
[Serializable]
public class MyObject
{
    public string name;
    public MyNewObject newOjbect;
    public MyObject() { }
}

[Serializable]
public class MyNewObject
{
    public int level;
    public int level2;
    public MyNewObject() { }
}


[Serializable]
public class RootLibrary
{
    public List<Book> Library = new List<Book>();
    public RootLibrary() { }
}

[Serializable]
public class Book
{
	public int ID;
	public string Name;
	public string Author;
    public List<string> ListData = new List<string>();
    public Book() { }
}

public class test_JSON : MonoBehaviour
{
    private JSONReader jr;
    public test_JSON() { }
    
    void Start()
    {
        jr = new JSONReader();
        jr.ReadAllTable("DefaultData/json/test");
        // RootLibrary expects a JSON object with a Library array of books; keys missing from the
        // JSON leave the defaults, such as the empty ListData.
        RootLibrary lib = JsonUtility.FromJson<RootLibrary>(jr.getText());
        foreach (Book book in lib.Library)
        {
            print("----------------------------------");
            print("ID : " + book.ID);
            print("Name : " + book.Name);
            print("Author : " + book.Author);
            for (int i = 0; i < book.ListData.Count; i++)
            {
                print("ListData [ " + i + " ] : " + book.ListData[i]);
            }
            // Changes only the parsed object in memory; nothing is written back to the asset.
            if (book.Author == "Test")
            {
                book.Author = "God";
            }
        }

    }
}
