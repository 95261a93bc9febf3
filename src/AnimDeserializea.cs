/*
 * Turns space-separated KEY=VALUE strings into OutLivedGFXParam and OutLivedSoundParam objects.
 * Each public method splits the string on spaces, then splits each token on '='. It passes the key
 * and value to a private switch that writes the matching field; unknown keys are ignored, so those
 * fields keep their class defaults. A token that does not split into exactly two parts makes the
 * whole parse return null. A value the switch rejects is only logged, and parsing continues.
 * Floats are read with the invariant culture, while ints use int.TryParse with the current
 * culture.
 */
using System;
using System.Globalization;
using UnityEngine;

public static class AnimDeserializea
{     
    public static OutLivedGFXParam GetGFXParamFromString(string strGfxParam)
    {
        try
        {
            OutLivedGFXParam newParam = new OutLivedGFXParam();
            // Split(' ') keeps empty entries. A doubled, leading or trailing space therefore
            // yields an empty token, which splits into one part and sends the whole parse to the
            // null branch. For example, "PATH=a TIME=2" gives two tokens, but "PATH=a  TIME=2"
            // also gives "" and returns null.
            string[] StrParams = strGfxParam.Split(' ');
            foreach (string item in StrParams)
            {
                string[] keyAndValue = item.Split('=');
                // "POS=1,2,3" splits into "POS" and "1,2,3". A value that itself contains '='
                // gives three parts and fails the whole string.
                if (keyAndValue.Length == 2)
                {
                    // A rejected value only logs here. The object is still returned, with that
                    // field left at its default.
                    if (!AddValueToGfxParam(ref newParam, keyAndValue[0], keyAndValue[1]))
                    {
                        Debug.Log("Failed to Parse GFXParam," + strGfxParam);
                    }
                }
                else
                {
                    Debug.Log("Failed to Parse GFXParam," + strGfxParam);
                    // Returning null discards every field already set by earlier tokens.
                    return null;
                }
            }
            return newParam;

        }
        catch (Exception ex)
        {
            // A null input string throws on Split and ends up here as a null result.
            Debug.Log(ex.Message);
            return null;
        }
    }

    public static OutLivedSoundParam GetSoundParamFromString(string strSoundParam)
    {
        try
        {
            OutLivedSoundParam newParam = new OutLivedSoundParam();
            // Follows the same token rules as the gfx parse: any token without exactly one '='
            // returns null.
            string[] StrParams = strSoundParam.Split(' ');
            foreach (string item in StrParams)
            {
                string[] keyAndValue = item.Split('=');
                if (keyAndValue.Length == 2)
                {
                    // Only a POS value without three components makes the sound switch return
                    // false, and that is logged without stopping the parse.
                    if (!AddValueToSoundParam(ref newParam, keyAndValue[0], keyAndValue[1]))
                    {
                        Debug.Log("Failed to Parse SounfParam," + strSoundParam);
                    }
                }
                else
                {
                    Debug.Log("Failed to Parse SounfParam," + strSoundParam);
                    return null;
                }
            }
            return newParam;
        }
        catch (Exception ex)
        {
            Debug.Log(ex.Message);
            return null;
        }
    }



    /// <summary>
    /// Writes one field per recognised key. It returns false for a POS or ROT value without three
    /// comma parts, or for an unparsable TIME, EVENTTYPE, END, STATIC or TAG. Unparsable INF,
    /// ENDTICK and ROTATE values keep their defaults and still return true.
    /// </summary>
    private static bool AddValueToGfxParam(ref OutLivedGFXParam param, string strKey, string strValue)
    {
        switch (strKey)
        {
            case "PATH":
                // Paths are stored lowercased, so "FX/Hit" and "fx/hit" become the same path.
                param.strFilePath = strValue.ToLower();
                break;
            case "HH":
                // A space would split the token, so '#' is turned back into a space:
                // "HH=Bip01#Head" gives "Bip01 Head".
                string strHH = strValue.Replace("#", " ");
                param.parentName = strHH;
                break;
            case "POS":
                string[] pos = strValue.Split(',');
                // "POS=0,1.5,0" gives (0, 1.5, 0). With three parts where one fails to parse, vPos
                // stays unchanged and true is still returned.
                if (pos.Length == 3)
                {
                    float resultX, resultY, resultZ;
                    if (float.TryParse(pos[0], NumberStyles.Float, CultureInfo.InvariantCulture, out resultX) &&
                        float.TryParse(pos[1], NumberStyles.Float, CultureInfo.InvariantCulture, out resultY) &&
                        float.TryParse(pos[2], NumberStyles.Float, CultureInfo.InvariantCulture, out resultZ))
                    {
                        param.vPos = new UnityEngine.Vector3(resultX, resultY, resultZ);
                    }
                }
                else
                {
                    Debug.Log("Failed to Parse gfx pos");
                    return false;
                }
                break;
            case "ROT":
                string[] rot = strValue.Split(',');
                // Same rules as POS: three parts are required, and a part that fails to parse
                // leaves vRot untouched.
                if (rot.Length == 3)
                {
                    float resultX, resultY, resultZ;
                    if (float.TryParse(rot[0], NumberStyles.Float, CultureInfo.InvariantCulture, out resultX) &&
                        float.TryParse(rot[1], NumberStyles.Float, CultureInfo.InvariantCulture, out resultY) &&
                        float.TryParse(rot[2], NumberStyles.Float, CultureInfo.InvariantCulture, out resultZ))
                    {
                        param.vRot = new UnityEngine.Vector3(resultX, resultY, resultZ);
                    }
                }
                else
                {
                    Debug.Log("Failed to Parse gfx Rot");
                    return false;
                }
                break;
            case "TIME":
                float resulttime;
                if (float.TryParse(strValue, NumberStyles.Float, CultureInfo.InvariantCulture, out resulttime))
                {
                    // Later added to the entry's start time to find how long an AnimSet runs (see
                    // GetLongestTime).
                    param.length = resulttime;
                }
                else
                {
                    Debug.Log("Failed to read gfx Time");
                    return false;
                }
                break;
            case "LINK":
                // LINK and TARGETPOS act as flags: any value sets them to true, though the token
                // still needs an '='.
                param.isLink = true;
                break;
            case "TARGETPOS":
                param.bSkillTargetPos = true;
                break;
            case  "EVENTTYPE":
                int resultET;
                if(int.TryParse(strValue, out resultET))
                {
                    param.eventType = resultET;
                }
                else
                {
                    Debug.Log("Failed to read gfx eventType");
                    return false;
                }
                break;
            case "END":
                int resultEND;
                if (int.TryParse(strValue, out resultEND))
                {
                    // Only 0 changes anything: any other integer leaves bAnmScope at its default
                    // of true.
                    if (resultEND == 0)
                    {
                        param.bAnmScope = false;
                    }
                }
                else
                {
                    Debug.Log("Failed to read gfx end");
                    return false;
                }
                break;
            case "STATIC":
                int resultSTATIC;
                if (int.TryParse(strValue, out resultSTATIC))
                {
                    // Only 1 sets isStatic; other integers leave it false.
                    if (resultSTATIC == 1)
                    {
                        param.isStatic = true;
                    }
                }
                else
                {
                    Debug.Log("Failed to read gfx static");
                    return false;
                }
                break;
            case "TAG":
                int resultTAG;
                if (int.TryParse(strValue, out resultTAG))
                {
                    param.tag = resultTAG;
                }
                else
                {
                    Debug.Log("Failed to read gfx tag");
                    return false;
                }
                break;
            case "INF":
                int resultINF;
                // An unparsable INF value is silently ignored. When inf is set, GetLongestTime
                // reports -1 for the whole set.
                if (int.TryParse(strValue, out resultINF))
                {
                    if (resultINF == 1)
                    {
                        param.inf = true;
                    }
                }
                break;
            case "ENDTICK":
                float resultTick;
                if (float.TryParse(strValue, NumberStyles.Float, CultureInfo.InvariantCulture, out resultTick))
                {
                    param.endTick = resultTick;
                }
                break;
            case "ROTATE":
                int resultRotate;
                // Only a parsed 0 turns rotation off; anything else, including junk, keeps the
                // default of true.
                if (int.TryParse(strValue, out resultRotate) && resultRotate == 0)
                {
                    param.rotate = false;
                }
                break;
            // Unknown keys are accepted without effect, so a misspelt key never fails the parse.
            default:
                break;
        }
        return true;
    }



    /// <summary>
    /// Handles the keys PATH, VOL, FOLLOW, POS and ENDTICK. Unparsable VOL, FOLLOW and ENDTICK
    /// values keep their defaults; FOLLOW is set only by 1.
    /// </summary>
    private static bool AddValueToSoundParam(ref OutLivedSoundParam param, string strKey, string strValue)
    {
        switch (strKey)
        {
            case "PATH":
                param.strFilePath = strValue.ToLower();
                break;
            case "VOL":
                float resultV;
                if (float.TryParse(strValue, NumberStyles.Float, CultureInfo.InvariantCulture, out resultV))
                {
                    param.volume = resultV;
                }
                break;
            case "FOLLOW":
                int resultFollow;
                if (int.TryParse(strValue, out resultFollow))
                {
                    if (resultFollow == 1)
                    {
                        param.isFollow = true;
                    }
                }
                break;
            case "POS":
                string[] pos = strValue.Split(',');
                if (pos.Length == 3)
                {
                    float resultX, resultY, resultZ;
                    if (float.TryParse(pos[0], NumberStyles.Float, CultureInfo.InvariantCulture, out resultX) && 
                        float.TryParse(pos[1], NumberStyles.Float, CultureInfo.InvariantCulture, out resultY) && 
                        float.TryParse(pos[2], NumberStyles.Float, CultureInfo.InvariantCulture, out resultZ))
                    {
                        param.vPos = new UnityEngine.Vector3(resultX, resultY, resultZ);
                    }
                }
                else
                {
                    Debug.Log("Failed to Parse Audio pos");
                    return false;
                }
                break;
            case "ENDTICK":
                float time;
                if (float.TryParse(strValue, NumberStyles.Float, CultureInfo.InvariantCulture, out time))
                {
                    param.endTick = time;
                }
                break;
            default:
                break;
        }
        return true;
    }
}
