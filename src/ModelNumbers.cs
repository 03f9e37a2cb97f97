/*
 * Holds the seven panel model names in one shared static list.
 */
using System;
using System.Collections.Generic;
namespace ValvaVan
{
    public class ModelNumbers
    {
        public static List<String> ModelNumber = new  List<String>() { "PFC6030","PFC6075","PFC6075R","PFC6127","PFC6127R","PFC6500","PFC6500R" };

    }
}
