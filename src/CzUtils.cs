/*
 * General helpers: reading a member name from a lambda, copying render textures, enum queries that
 * check at run time that T is an enum, a coroutine that captures the screen after rendering, and
 * XML serialization to and from strings, which CzUnityUtils also uses.
 */
using System;
using System.IO;
using System.Linq.Expressions;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public static class CzUtils
{
    public static string GetMemberName<T>(Expression<Func<T>> memberExpression)
    {
        // The lambda body must be a member access, as in () => player.Health, which gives
        // "Health"; any other body fails this cast.
        MemberExpression expressionBody = (MemberExpression)memberExpression.Body;
        return expressionBody.Member.Name;
    }

    public static Texture2D ConvertRenderTextureTo2d(RenderTexture rt)
    {
        var tex = new Texture2D(rt.width, rt.height, TextureFormat.RGB24, false);
        RenderTexture.active = rt;
        tex.ReadPixels(new Rect(0, 0, rt.width, rt.height), 0, 0);
        tex.Apply();

        RenderTexture.active = null;

        return tex;
    }

    public static int GetEnumLength<T>() where T : struct
    {
        // The struct constraint admits any value type, so the enum check is done here; a type that
        // is not an enum is logged and gives -1.
        if (IsEnum<T>())
        {
            return Enum.GetNames(typeof(T)).Length;
        }

        return -1;
    }

    public static IEnumerable<string> GetEnumNames<T>() where T : struct
    {
        return IsEnum<T>() ? Enum.GetNames(typeof(T)) : null;
    }

    public static int GetRandomEnumItem<T>() where T : struct
    {
        if (IsEnum<T>())
        {
            // Returns an index from 0 to length-1, not an enum value; the upper bound is exclusive.
            return UnityEngine.Random.Range(0, GetEnumLength<T>());
        }

        return -1;
    }

    public static void PerfomOnEllEnumItems<T>(Action<int> action) where T : struct
    {
        // Passes indices from 0 to count-1, which equal the enum values only when those run from 0
        // without gaps; a type that is not an enum gives -1 and no calls.
        int count = GetEnumLength<T>();

        for (int itemsIndexer = 0; itemsIndexer < count; itemsIndexer++)
        {
            action(itemsIndexer);
        }
    }

    private static bool IsEnum<T> ()
    {
        Type info = typeof (T);
        if (info.IsEnum)
        {
            return true;
        }

        Assert.Log(info.Name + " is not Enum");
        return false;
    }


    public static IEnumerator MakeScreenshotAsync(int screenshotWidth, int screenshotHeight, Action<Texture2D> callback)
    {
        // Waiting for the end of the frame lets rendering finish before ReadPixels reads the
        // active target from its lower-left corner.
        yield return new WaitForEndOfFrame();

        var screenshot = new Texture2D(screenshotWidth, screenshotHeight, TextureFormat.RGB24, false);
        screenshot.ReadPixels(new Rect(0,0,screenshotWidth, screenshotHeight), 0, 0);
        screenshot.Apply();

        callback.SafeInvoke(screenshot);
    }

    public static string SerializeToXML<T>(T value)
    {
        var serializer = new XmlSerializer(typeof(T));
        var settings = new XmlWriterSettings();
        // UTF-16 little-endian without a byte order mark.
        settings.Encoding = new UnicodeEncoding(false, false);
        settings.Indent = true;
        settings.OmitXmlDeclaration = false;

        using (var textWriter = new StringWriter())
        {
            using (var xmlWriter = XmlWriter.Create(textWriter, settings))
            {
                // Disposing the XmlWriter flushes it, so the string is read only after this inner
                // block ends.
                serializer.Serialize(xmlWriter, value);
            }

            return textWriter.ToString();
        }
    }

    public static T DeserializeFromXML<T>(string xml)
    {
        var serializer = new XmlSerializer(typeof(T));
        var settings = new XmlReaderSettings();
        // A null resolver stops the reader from fetching external resources that the XML refers
        // to.
        settings.XmlResolver = null;

        using (var textReader = new StringReader(xml))
        {
            using (var xmlReader = XmlReader.Create(textReader, settings))
            {
                // Malformed XML, or a root element that does not match T, throws.
                return (T)serializer.Deserialize(xmlReader);
            }
        }
    }
}
