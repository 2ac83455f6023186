/*
 * Holds a letter's sender, recipient and content as public strings.
 */
using UnityEngine;

public class Letter
{
	public string m_from;
	public string m_to;
	public string m_content;
	
	public Letter(string s_from, string s_to, string s_content)
	{
		m_from = s_from;
		m_to = s_to;
		m_content = s_content;
	}
}
