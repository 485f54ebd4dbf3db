<html><body><h1>Pronostic</h1><div id="review"><p>Lyon reste sur cinq victoires à domicile, Nice a perdu ses trois derniers déplacements.</p></div></body></html>
