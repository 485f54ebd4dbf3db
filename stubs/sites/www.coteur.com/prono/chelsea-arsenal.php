<html><body><h1>Pronostic</h1><div id="review"><p>Chelsea et Arsenal marquent dans chacun de leurs matchs depuis un mois.</p></div></body></html>
